/*
 * Met only while the running platform equals the expected one, checked on every read of IsMet; it
 * holds no resources of its own, so cleanup adds nothing.
 */
using ConditionsV2;
using UnityEngine;

namespace ModulePresentationV2
{
    public class ApplicationPlatformCondition : AbstractCondition
    {
        private RuntimePlatform _expectedPlatform;
        
        public ApplicationPlatformCondition(RuntimePlatform expectedPlatform)
        {
            _expectedPlatform = expectedPlatform;
        }

        public override bool IsMet
        {
            get { return _expectedPlatform == Application.platform; }
        }

        protected override void CleanupConditions()
        {
            
        }
    }
}
