/*
 * A scene component that holds an inspector-edited list of game strategies in a private serialized
 * field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cars.PitStopPanic
{
    public class PitStopPanicGameStrategyBehaviour : MonoBehaviour
    {
        [SerializeField]
        private List<PitStopPanicGameStrategy> _pitStopPanicGameStrategies = new List<PitStopPanicGameStrategy>();
    }
}
