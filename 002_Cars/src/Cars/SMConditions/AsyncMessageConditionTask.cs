/*
 * Condition that subscribes at init to the toy adapter's async messages. It reports true through
 * YieldReturn whenever a message of the chosen type arrives. OnCheck itself always returns false,
 * so polling alone never makes it pass.
 */
using UnityEngine;
using NodeCanvas.Framework;
using Cars.ToyAdapter;
using Sytavan;
using static Sytavan.AsyncMessage;

namespace Cars.SMConditions
{
    public class AsyncMessageConditionTask : ConditionTask
    {
        [SerializeField]
        public AsyncMessageType TriggerMessageType;
        [SerializeField]
        public BBParameter<LMQToyAdapterContainerBehaviour> ToyAdapter;

        protected override string OnInit()
        {
            ToyAdapter.value.ReceivedAsyncMessage += LMQToy_ReceivedAsyncMessage;
            return base.OnInit();
        }

        private void LMQToy_ReceivedAsyncMessage(object sender, ToyReceivedAsyncMessageEventArgs e)
        {
            if (e.AsyncMessage.Type == TriggerMessageType)
            {
                YieldReturn(true);
            }
        }

        protected override bool OnCheck()
        {
            return false;
        }
    }
}
