/*
 * Picks the axis for draggable content; Horizontal is the zero default.
 */
namespace Cars.UI.Draggable
{
	public enum ContentLayout {
    	Horizontal,
    	Vertical
	}
}
