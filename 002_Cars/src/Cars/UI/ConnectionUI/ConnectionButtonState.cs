/*
 * Six display states for a connection button; On is the zero default.
 */
namespace Cars.UI.ConnectionUI
{
    public enum ConnectionButtonState
    {
        On,
        Press,
        Red,
        Yellow,
        Blue,
        Start
    }
}
