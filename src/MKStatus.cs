/// <summary>
/// What MKServices2015.SERVICE_STATUS reports. isStandalone is the game running without a
/// companion-app account, which the service reports as INVALID_TOKEN.
/// </summary>
public enum MKStatus
{
	OFFLINE,
	INVALID_TOKEN,
	NEW_USER,
	USER_REFRESHED,
	READY,
	isStandalone = INVALID_TOKEN
}
