/*
 * Lets other code raise this monitor's report, with empty event arguments, whenever it chooses.
 */
using System;
using UnityEngine;
using ModulePresentationV2;

namespace AssemblyCSharp
{
    public class SendReportBehaviour : AbstractMonitorBehaviour
    {
        public void SendReport()
        {
            OnReported(EventArgs.Empty);
        }
    }
}
