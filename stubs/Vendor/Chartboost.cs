// Stand-in for the Chartboost ads SDK (ChartboostSDK): only the interstitial-shown event, never raised here.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class Chartboost : MonoBehaviour
    {
        public static event Action<CBLocation> didDisplayInterstitial;
    }

    public sealed class CBLocation
    {
    }
}
