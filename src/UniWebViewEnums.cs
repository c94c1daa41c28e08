/// <summary>
/// Lists the two orientations a web view can take: portrait or landscape.
/// </summary>
public enum UniWebViewOrientation
{
	Portrait,
	LandScape
}
/// <summary>
/// None is declared first, so it is the zero default of this enum.
/// </summary>
public enum UniWebViewTransitionEdge
{
	None,
	Top,
	Left,
	Bottom,
	Right
}
