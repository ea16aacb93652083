/*
 * Moves each newly spawned repair icon one step along a tray and pushes older icons ahead of it so
 * neighbours keep their spacing. Touching icons of the same repair type merge into a combo. The
 * spawner's created and destroyed events keep `_icons` in spawn order. The newest icon is
 * `_currentIcon`, and the animation evaluator moves it over one spawn interval; each evaluated
 * frame then re-spaces the rest. Game manager events set the pause and finish flags, which stop
 * movement, and finishing stops the animation and forgets the list. Icons the player applies drop
 * out of the list through their `Applied` event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.PitStopPanic
{
    public class SpawnedIconMoverBehaviour : Cars.Utils.AbstractAnimationEvaluatorBehaviour
    {
        #region
        /// <summary>
        /// Raised with the surviving icon's repair type and its new, summed multiplier.
        /// </summary>
        public event EventHandler<ComboCreatedEventArgs> ComboCreated;

        [SerializeField]
        private RepairIconSpawnerTrayManagerBehaviour _iconSpawner;
        [SerializeField]
        private int _maxCombo = 4;
        [SerializeField]
        private AnimationCurve _animationMovementCurve;

        TappableRepairIconBehaviour _currentIcon;
        [SerializeField]
        PitStopPanicGameManagerBehaviour _gameManager;
        float _iconPadding;
        float _startingX;
        float _endingX;
        float _yPosition;
        bool _gameComplete;
        /// <summary>
        /// NaN marks "not measured yet". The first spawned icon fixes the push distance, start, end
        /// and height. `ResetMover` does not clear this, so that geometry carries over into later
        /// games.
        /// </summary>
        float _pushDistance = float.NaN;
        bool _paused;
        /// <summary>
        /// Index 0 is the oldest icon and the furthest along the tray; new icons are appended at
        /// the end.
        /// </summary>
        List<TappableRepairIconBehaviour> _icons = new List<TappableRepairIconBehaviour>();
        #endregion

        void Start()
        {
            _gameManager.GameStarted += _gameManager_GameStarted;
            _gameManager.GameFinished += _gameManager_GameFinished;
            _gameManager.Paused += _gameManager_Paused;
            _gameManager.UnPaused += _gameManager_UnPaused;
            _iconPadding = _iconSpawner.IconPadding;
            _iconSpawner.RepairIconCreated += IconSpawner_RepairIconCreated;
            _iconSpawner.RepairIconDestroyed += _iconSpawner_RepairIconDestroyed;
            // Starts with an empty icon list.
            ResetMover();
        }

        void IconSpawner_RepairIconCreated(object sender, SpawnerTappableIconEventArgs e)
        {
            // A new spawn clears both flags, so movement resumes even after a pause or a finish.
            _gameComplete = false;
            _paused = false;
            _currentIcon = e.RepairIcon;
            _currentIcon.Applied += _currentIcon_Applied;
            // Only the first spawn measures the geometry; later icons reuse the same start and
            // end.
            if (float.IsNaN(_pushDistance))
            {
                // For example, a width of 100 and padding of 10 give a push of 110, so each icon
                // travels from its spawn x to spawn x plus 110.
                _pushDistance = _currentIcon.GetComponent<RectTransform>().sizeDelta.x + _iconPadding;
                _startingX = _currentIcon.transform.localPosition.x;
                _endingX = _currentIcon.transform.localPosition.x + _pushDistance;
                _yPosition = _currentIcon.transform.localPosition.y;
            }
            _icons.Add(e.RepairIcon);
            PushIcon();
        }

        void _iconSpawner_RepairIconDestroyed(object sender, SpawnerTappableIconEventArgs e)
        {
            // Icons that were never tracked, or were already removed, are ignored.
            int index = _icons.IndexOf(e.RepairIcon);
            if (index >= 0)
            {
                _icons.RemoveAt(index);
            }
        }

        void _currentIcon_Applied(object sender, EventArgs e)
        {
            TappableRepairIconBehaviour icon = sender as TappableRepairIconBehaviour;
            int index = _icons.IndexOf(icon);
            if (index >= 0)
            {
                _icons.RemoveAt(index);
            }
        }

        void PushIcon()
        {
            if (!_paused && !_gameComplete)
            {
                // The animation lasts exactly one spawn interval, so the current icon finishes its
                // move as the next one appears.
                AnimationDuration = _iconSpawner.TimeBetweenSpawning;
                StartAnimation();
            }
        }

        public override void Evaluate(float percentComplete)
        {
            if(_gameComplete)
            {
                StopAnimation();
                ResetMover();
                return;
            }
            if(_paused)
            {
                return;
            }
            float distanceToMove = Math.Abs(_endingX - _startingX);
            // A curve value of 0 leaves the icon at the start and 1 puts it at the end. For
            // example, a start of 0, an end of 110 and a curve value of 0.5 give x = 55.
            float currentXPosition = _startingX + distanceToMove * _animationMovementCurve.Evaluate(percentComplete);
            Vector2 localLocation = new Vector2(currentXPosition,_yPosition);
            _currentIcon.transform.localPosition = localLocation;

            UpdateNeighboringIconPositions();
        }

        void UpdateNeighboringIconPositions()
        {
            if (_gameComplete)
            {
                StopAnimation();
                ResetMover();
                return;
            }
            if (_paused)
            {
                return;
            }
            // Walks from the newest icon toward the oldest. Each step uses the neighbour's
            // position after any earlier push in this pass, so one push can cascade down the whole
            // row. Index 0 is only ever the "prior" icon.
            for (int i = _icons.Count - 1; i > 0; i--)
            {
                int priorIndx = i - 1;
                float priorXVal = _icons[priorIndx].transform.localPosition.x;
                float currentXVal = _icons[i].transform.localPosition.x;
                float currentDistance = priorXVal - currentXVal;
                // The required centre-to-centre gap is half of each width plus padding. For
                // example, widths of 100 and 200 with padding of 10 give 160; if the gap is 140,
                // the older icon moves right by 20.
                float maxDistance = _icons[i].GetComponent<RectTransform>().rect.width*.5f + _icons[priorIndx].GetComponent<RectTransform>().rect.width*.5f + _iconPadding;
                if(currentDistance < maxDistance)
                {
                    _icons[priorIndx].transform.localPosition = new Vector2(_icons[priorIndx].transform.localPosition.x + maxDistance-currentDistance,_icons[priorIndx].transform.localPosition.y);
                    if (IconsCanCombine(_icons[i], _icons[priorIndx]))
                    {
                        // When the newer icon is not selected, the older one absorbs its
                        // multiplier and the newer one is destroyed.
                        if (!_icons[i].Selected)
                        {
                            _icons[priorIndx].Multiplier += _icons[i].Multiplier;
                            _iconSpawner.DestroyIcon(_icons[i]);
                            ComboCreated.Raise(this, new ComboCreatedEventArgs(_icons[priorIndx].RepairType, _icons[priorIndx].Multiplier));
                        }
                        else if (_icons[i].Selected)
                        {
                            _icons[i].Multiplier += _icons[priorIndx].Multiplier;
                            // Raised first: destroying the neighbour takes it out of _icons and
                            // moves this icon down one place.
                            ComboCreated.Raise(this, new ComboCreatedEventArgs(_icons[i].RepairType, _icons[i].Multiplier));
                            _iconSpawner.DestroyIcon(_icons[priorIndx]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// `iconOne` is the newer icon. Excluding `_currentIcon` means a freshly spawned icon
        /// cannot merge until the next spawn replaces it as current.
        /// </summary>
        bool IconsCanCombine(TappableRepairIconBehaviour iconOne, TappableRepairIconBehaviour iconTwo)
        {
            bool sameRepairType = iconOne.RepairType == iconTwo.RepairType;
            bool underMaxMultiplier = (iconOne.Multiplier + iconTwo.Multiplier) <= _maxCombo;
            bool notApplied = !iconOne.IsApplied && !iconTwo.IsApplied;
            return iconOne != _currentIcon && sameRepairType && underMaxMultiplier && notApplied;
        }

        void _gameManager_GameStarted(object sender, EventArgs e)
        {
            ResetMover();
        }

        void _gameManager_Paused(object sender, EventArgs e)
        {
            _paused = true;
        }

        void _gameManager_UnPaused(object sender, EventArgs e)
        {
            _paused = false;
        }

        /// <summary>
        /// Finishing stops movement at once; any later `Evaluate` call also stops and resets while
        /// the flag is set.
        /// </summary>
        void _gameManager_GameFinished(object sender, EventArgs e)
        {
            _gameComplete = true;
            StopAnimation();
            ResetMover();
        }

        /// <summary>
        /// Only forgets the tracked icons; the icons themselves and the measured geometry are left
        /// as they are.
        /// </summary>
        void ResetMover()
        {
            _icons.Clear();
            _icons = new List<TappableRepairIconBehaviour>();
        }

        void OnDestroy()
        {
            if (_iconSpawner != null)
            {
                _iconSpawner.RepairIconCreated -= IconSpawner_RepairIconCreated;
                _iconSpawner.RepairIconDestroyed -= _iconSpawner_RepairIconDestroyed;
            }
            if (_gameManager != null)
            {
                _gameManager.GameFinished -= _gameManager_GameFinished;
                _gameManager.Paused -= _gameManager_Paused;
                _gameManager.UnPaused -= _gameManager_UnPaused;
                _gameManager.GameStarted -= _gameManager_GameStarted;
            }
        }
    }

    /// <summary>
    /// Carries the merged icon's repair type and its combined multiplier.
    /// </summary>
    public class ComboCreatedEventArgs : EventArgs
    {
        public ComboCreatedEventArgs(RepairType type,int value)
        {
            RepairType = type;
            ComboValue = value;
        }
        public RepairType RepairType { get; set; }
        public int ComboValue { get; set; }
    }
}
