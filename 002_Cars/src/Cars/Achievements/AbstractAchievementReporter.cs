/*
 * Base for components that announce an earned achievement through an event carrying
 * StringEventArgs.
 */
namespace Cars.Achievements
{
    using System;
    using Cars.Utils;
    using UnityEngine;

    public abstract class AbstractAchievementReporter : MonoBehaviour
    {
        public abstract event EventHandler<StringEventArgs> AchievementEarned;
    }
}
