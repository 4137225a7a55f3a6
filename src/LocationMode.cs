/// <summary>
/// State of a map location. HIDDEN is MapController's name for EMPTY (never revealed yet), so both
/// share one value.
/// </summary>
public enum LocationMode
{
	EMPTY,
	HIDDEN = EMPTY,
	AVAILABLE,
	UNAVAILABLE
}
