using UnityEngine;

namespace Cars.Attributes
{
    /// <summary>
    /// Used with string to provide a ComboBox in inspector, which will just
    /// have scene names and not the entire path+extension
    /// </summary>
    public class SceneNameAttribute : PropertyAttribute
    {
        /// <summary>
        /// Takes no arguments; the attribute only marks a string field for the inspector.
        /// </summary>
        public SceneNameAttribute()
        {
        }
    }
}
