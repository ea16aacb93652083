/*
 * Inspector front for the platform condition: each GetCondition call builds a new one from the
 * serialized expected platform.
 */
using ConditionsV2;
using UnityEngine;

namespace ModulePresentationV2
{
    public class ApplicationPlatformConditionBehaviour : AbstractPassiveConditionBehaviour<ApplicationPlatformCondition>
    {
        [SerializeField]
        private RuntimePlatform _expectedPlatform;

        protected override ICondition GetCondition()
        {
            return new ApplicationPlatformCondition(_expectedPlatform);
        }
    }
}
