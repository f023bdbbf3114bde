/// <summary>
/// Indexes the overlay's highlightMaterials, so the material array follows this order. None shows
/// the plain dimmed overlay; Rectangle cuts a hole around a step's bounds; LevelSelectOnGizmo fills
/// the screen.
/// </summary>
public enum HighlightType
{
	None,
	Rectangle,
	LevelSelectOnGizmo
}
