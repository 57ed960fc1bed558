/*
 * Declares the three age gate outcomes, success, failed or cancelled, plus constant strings named
 * as keys and action names for age gate data.
 */
using UnityEngine;

public static class AgeGateView
{
	public enum eAgeGateResult
	{
		SUCCESS,
		FAILED,
		CANCELLED
	}

    public const string RESULT_KEY = "RESULT";
    public const string PARAMETER_KEY = "PARAMETER";
    public const string LOCATION_KEY = "LOCATION";
    public const string SUCCESS_ACTION_KEY = "SUCCESS";
    public const string CLOSE_ACTION_KEY = "CLOSE";
    public const string VIEW_CLOSED_ACTION = "CLOSED_ACTION";
}
