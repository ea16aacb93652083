/*
 * Four controller states, Red, Yellow, Blue and Start; Red is the zero default.
 */
using Cars.ToyUpdate;
using Cars.ToyUpdate.Utils;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI
{
    public enum UpdateAnimationControllerState
    {
        Red,
        Yellow,
        Blue,
        Start
    }
}
