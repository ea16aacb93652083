/*
 * A plain class, not derived from ActionTask, with only an empty constructor.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Sytavan;
namespace Scripts.Cars.SMActionTasks
{
    public class PlayRandomBundleIDActionTask
    {
        public PlayRandomBundleIDActionTask()
        {
        }

        
    } 
}
