/*
 * Enter, exit and stay collision phases; CollisionEnter is the default.
 */
namespace ParadoxNotion
{
    public enum CollisionTypes
    {
    	CollisionEnter,
    	CollisionExit,
    	CollisionStay
    }
}
