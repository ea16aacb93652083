/*
 * Holds a nested Graph and returns its Graph instances as an array.
 */
using UnityEngine;

namespace NodeCanvas.Framework
{
    public interface IGraphAssignable
    {
        Graph nestedGraph { get; set; }
        Graph[] GetInstances();
    }
}
