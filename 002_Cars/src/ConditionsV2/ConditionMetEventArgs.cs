using System;

namespace ConditionsV2
{
    /// <summary>
    /// Carries the met condition's resolution code to Met subscribers.
    /// </summary>
    [Serializable]
    public sealed class ConditionMetEventArgs : EventArgs
    {
        public int ResolutionCode { set; get; }
    }
}
