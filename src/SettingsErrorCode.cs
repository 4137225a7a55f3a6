/// <summary>
/// Settings errors reported by the native pedometer.
/// </summary>
public enum SettingsErrorCode
{
	NO_ERRORS = 0,
	MOTION_FITNESS_DENIED,
	BACKGROUND_REFRESH_DENIED
}
