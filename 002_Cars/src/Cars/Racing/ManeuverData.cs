/*
 * Inspector-serialized pairing of a maneuver type with the sprite that shows it, exposed
 * read-only.
 */
using Cars.Driving.ManeuverDetectors;
using System;
using UnityEngine;

namespace Cars.Racing
{
    [Serializable]
    public class ManeuverData
    {
        #region Private variables

        [SerializeField]
        ManeuverType _manueverType;
        [SerializeField]
        Sprite _image;
        #endregion

        #region Public properties

        public ManeuverType ManeuverType
        {
            get { return _manueverType; }
        }

        public Sprite Image
        {
            get { return _image; }
        }
        #endregion
    }
}
