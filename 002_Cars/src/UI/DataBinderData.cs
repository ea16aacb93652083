/*
 * Serializable settings for binding one named animator parameter: whether to bind it, whether to
 * invert it, its parameter type, and stored float and int values. Each private field is exposed by
 * a plain get/set property, and the SerializeField marks let Unity save the values.
 */
using UnityEngine;
using System;

namespace UI {
    [Serializable]
    public class DataBinderData  {
        [SerializeField]
        private string _name;

        [SerializeField]
        private bool _bind;

        [SerializeField]
        private bool _invert;

        [SerializeField]
        private AnimatorControllerParameterType _type;

        [SerializeField]
        private float _floatVlaue;

        [SerializeField]
        private int _intVlaue;

        /// <summary>
        /// The numeric values default to zero, so callers binding other parameter types can leave
        /// them out.
        /// </summary>
        public DataBinderData(string name, bool bind, bool invert, AnimatorControllerParameterType type, float floatVlaue = 0.0f, int intValue = 0)
        {
            _name = name;
            _bind = bind;
            _invert = invert;
            _type = type;
            _floatVlaue = floatVlaue;
            _intVlaue = intValue;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool Bind
        {
            get { return _bind; }
            set { _bind = value; }
        }

        public bool Invert
        {
            get { return _invert; }
            set { _invert = value; }
        }

        public AnimatorControllerParameterType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public float FloatVlaue
        {
            get { return _floatVlaue; }
            set { _floatVlaue = value; }
        }

        public int IntVlaue
        {
            get { return _intVlaue; }
            set { _intVlaue = value; }
        }
    }
}
