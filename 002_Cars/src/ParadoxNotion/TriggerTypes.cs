/*
 * Trigger enter, exit and stay phases; TriggerEnter is the default.
 */
namespace ParadoxNotion
{
    public enum TriggerTypes
    {
    	TriggerEnter,
    	TriggerExit,
    	TriggerStay
    }
}
