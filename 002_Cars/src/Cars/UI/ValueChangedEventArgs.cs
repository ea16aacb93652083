/*
 * Event data carrying one float value, which can be read and set.
 */
using System;


namespace Cars.UI {  
    [Serializable]
    public sealed class ValueChangedEventArgs : EventArgs {
        public float Value { get; set; }
    }
}
