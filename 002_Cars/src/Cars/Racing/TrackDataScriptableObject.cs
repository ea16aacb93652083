/*
 * Asset that holds one track's settings: display names and images, length, pit-stop values,
 * maneuvers, opponent entries, sound-engine music event names, and maneuver boost tuning. The
 * values are set in the inspector and exposed only through read-only properties.
 */
using UnityEngine;

namespace Cars.Racing
{
    [CreateAssetMenu(fileName = "TrackData", menuName = "LMQ/TrackData")]
    public class TrackDataScriptableObject : ScriptableObject
    {
        [SerializeField]
        [ValneRen.SytavanPref]
        private string _achievementKey;

        [SerializeField]
        private string _trackName;

        [SerializeField]
        private string _cupName;

        [SerializeField]
        private Sprite _trophyImage;

        [SerializeField]
        private float _trackLength;

        [SerializeField]
        private int _numberOfCollisionsForPit;

        [SerializeField]
        private int _distanceToPit;

        [SerializeField]
        private Sprite _trackImage;

        [SerializeField]
        private string _trackShapeLocKey;

        [SerializeField]
        private string _bonusDescriptionLocKey;

        [SerializeField]
        private ManeuverData[] _maneuverData;

        /// <summary>
        /// Names of sound-engine events. The racing audio manager turns them into IDs when the race
        /// starts, finishes, pauses and resumes, and when it is disabled.
        /// </summary>
        [SerializeField]
        private string _playMusicEventName;

        [SerializeField]
        private string _stopMusicEventName;

        [SerializeField]
        private string _pauseMusicEventName;

        /// <summary>
        /// One entry per opponent; the LED display shows one opponent icon per entry, tinted with
        /// the entry's Color.
        /// </summary>
        [SerializeField]
        private OpponentRaceData[] _opponentData;

        /// <summary>
        /// A multiplier of 1, the default, leaves opponent speed unchanged during a maneuver.
        /// </summary>
        [SerializeField]
        private float _maneuverSpeedMultiplier = 1f;

        [SerializeField]
        private float _maneuverBoostTime = 1f;

        /// <summary>
        /// Only getters are exposed, so callers cannot change an asset's values through these
        /// properties.
        /// </summary>
        public string TrackName { get { return _trackName; } }
        public float TrackLength { get { return _trackLength; } }        
        public Sprite TrackImage { get { return _trackImage; } }
        public string TrackShapeLocKey { get { return _trackShapeLocKey; } }
        
        /// <summary>
        /// Get an array of maneuvers for a track.
        /// </summary>
        public ManeuverData[] ManeuverData { get { return _maneuverData; } }

        /// <summary>
        /// Get an array of OpponentRaceData
        /// </summary>
        public OpponentRaceData[] OpponentData { get { return _opponentData; } }

        /// <summary>
        /// Get the speed multiplier to be applied to a route's OpponentData when a maneuver is performed.
        /// </summary>
        public float ManeuverSpeedMultiplier { get { return _maneuverSpeedMultiplier; } }

        /// <summary>
        /// Get the amount of time that an opponent should be forced to use a maneuver speed multiplier.
        /// </summary>
        public float ManeuverBoostTime { get { return _maneuverBoostTime; } }
        public Sprite TrophyImage { get { return _trophyImage; } }
        public string CupName { get { return _cupName; } }
        public string PlayMusicEventName { get { return _playMusicEventName; } }
        public string StopMusicEventName { get { return _stopMusicEventName;} }
        public string PauseMusicEventName { get { return _pauseMusicEventName; } }
        public string BonusDescriptionLocKey { get { return _bonusDescriptionLocKey; } }
        public int NumberOfCollisionsForPit { get { return _numberOfCollisionsForPit; } }
        public int DistanceToPit { get { return _distanceToPit; } }
        public string AchievementKey { get { return _achievementKey; } }
    } 
}
