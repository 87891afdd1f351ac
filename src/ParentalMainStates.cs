/// <summary>
/// Parental-control action and swipe-gesture enums; GESTURES_NUM equals 4, the number of swipe
/// members before it.
/// </summary>
public enum PARENTAL_CONTROL_ACTION
{
	OPEN_LOGIN,
	TERMS_CONDITIONS,
}

public enum PARENTAL_CONTROL_GESTURE
{
	SWIPE_UP,
	SWIPE_DOWN,
	SWIPE_LEFT,
	SWIPE_RIGHT,
	GESTURES_NUM,
	GESTURE_FAILED
}
