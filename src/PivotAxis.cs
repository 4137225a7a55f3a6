/// <summary>
/// Axis a Billboard turns about: Free turns on all axes, Y only about the vertical one.
/// </summary>
public enum PivotAxis
{
	Free,
	Y
}
