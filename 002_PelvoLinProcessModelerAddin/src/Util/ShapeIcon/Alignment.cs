/*
 * Horizontal and vertical placement choices for shape icons, including positions outside the shape
 * bounds.
 */
namespace PelvoLin.ProcessModeler.Addin.Util.ShapeIcon
{
	public enum HorizontalAlignment
	{
		OuterLeft = 0,
		Left = 1,
		Center = 2,
		Right = 3,
		OuterRight = 4
	}

	public enum VerticalAlignment
	{
		OuterTop = 0,
		Top = 1,
		Middle = 2,
		Bottom = 3,
		OuterBottom = 4
	}
}
