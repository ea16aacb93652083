/*
 * Carries power options to handlers, accepting either enum and storing LMQPowerOptions through a
 * numeric cast.
 */
using System;

namespace Sytavan
{
    public class PowerOptionEventArgs : EventArgs
    {
        public PowerOptionEventArgs(LMQPowerOptions option) { PowerOption = option; }
        public PowerOptionEventArgs(PowerOptions option) : this((LMQPowerOptions)option) { }
		public LMQPowerOptions PowerOption { get; private set; }
    }
}
