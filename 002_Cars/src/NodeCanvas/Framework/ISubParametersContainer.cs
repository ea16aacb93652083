/*
 * Returns the BBParameter entries to include when parsing.
 */
using UnityEngine;
using ParadoxNotion;
using ParadoxNotion.Design;

namespace NodeCanvas.Framework
{
    public interface ISubParametersContainer
    {
        BBParameter[] GetIncludeParseParameters();
    }
}
