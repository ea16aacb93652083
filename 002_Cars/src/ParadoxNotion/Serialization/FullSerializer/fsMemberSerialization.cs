/*
 * Three member serialization modes, opt-in, opt-out or default; OptIn is zero.
 */
namespace ParadoxNotion.Serialization.FullSerializer
{
    public enum fsMemberSerialization
    {
		OptIn,
		OptOut,
		Default
    }
}
