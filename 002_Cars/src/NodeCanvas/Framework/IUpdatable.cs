/*
 * A single parameterless Update method for objects that need ticking.
 */
namespace NodeCanvas.Framework
{
    public interface IUpdatable
    {
        void Update();
    }
}
