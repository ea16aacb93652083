/*
 * Returns the Task objects contained in this object.
 */
namespace NodeCanvas.Framework
{
    public interface ISubTasksContainer
    {
        Task[] GetTasks();
    }    
}
