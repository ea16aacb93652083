/*
 * Inspector-serialized settings for one race opponent: top speed, acceleration rate, sprite, color
 * and racing strategy data. Each is exposed through a getter-only property, so other code reads
 * them but cannot reassign them.
 */
using Cars.Racing.RacingStrategy;
using System;
using UnityEngine;

namespace Cars.Racing
{
    [Serializable]
    public class OpponentRaceData
    {
        #region Private Variables
        [SerializeField]
        float _maxSpeed;
        [SerializeField]
        float _accelerationRate;
        [SerializeField]
        Sprite _image;
        /// <summary>
        /// Typed as the abstract strategy asset, so any concrete strategy data asset can be
        /// assigned in the inspector.
        /// </summary>
        [SerializeField]
        AbstractRacingStrategyDataScriptableObject _racingStrategyData;
        [SerializeField]
        Color _color;
        #endregion

        #region Public Properties

        public float AccelerationRate
        {
            get { return _accelerationRate; }
        }

        public float MaxSpeed
        {
            get { return _maxSpeed; }
        }

        public Sprite Image
        {
            get { return _image; }
        }
        public Color Color
        {
            get { return _color; }
        }

        public AbstractRacingStrategyDataScriptableObject RacingStrategyData
        {
            get
            {
                return _racingStrategyData;
            }
        }
        #endregion
    }
}
