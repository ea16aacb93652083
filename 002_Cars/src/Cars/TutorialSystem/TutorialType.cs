/*
 * Four tutorial kinds with lowercase names; drive is the zero default.
 */
namespace Cars.TutorialSystem
{
    public enum TutorialType
    {
        drive, race, studio, pitstop
    }
}
