/*
 * Holds one Task through a read-write property.
 */
namespace NodeCanvas.Framework
{
    public interface ITaskAssignable
    {
        Task task { get; set; }
    }
}
