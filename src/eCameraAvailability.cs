/// <summary>
/// Camera presence codes in which BOTH equals FRONT | BACK (1 | 2 = 3) and UNSPECIFIED_LOCATION
/// takes its own bit, 4.
/// </summary>
public enum eCameraAvailability
{
	NONE = 0,
	FRONT = 1,
	BACK = 2,
	BOTH = 3,
	UNSPECIFIED_LOCATION = 4
}
