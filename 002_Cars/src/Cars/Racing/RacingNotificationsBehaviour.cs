/*
 * Compares the track positions of the player and each opponent from frame to frame, and raises
 * events when one closes in on the other (an overtake) or moves ahead of it (a pass). Each racer
 * is wrapped together with its previous-frame position. Update checks each opponent against the
 * player and then stores the new positions, so every check sees exactly one frame of change. Four
 * separate cooldown clocks limit how often each kind of event can fire, and all of them start when
 * the game starts. A player pass that lands in first place is reported as taking the lead instead
 * of as an ordinary pass.
 */
using Cars.Racing.Racer;
using System;
using UnityEngine;

namespace Cars.Racing
{
    public class RacingNotificationsBehaviour : AbstractRaceEvaluationReporterBehaviour
    {
        [SerializeField]
        private float _cooldownForOpponentPassTrigger;

        [SerializeField]
        private float _cooldownForPlayerPassTrigger;

        [SerializeField]
        private float _cooldownForOpponentOvertakeTrigger;

        [SerializeField]
        private float _cooldownForPlayerOvertakeTrigger;

        /// <summary>
        /// The gap, in track-position units, that an approaching racer must cross for the move to
        /// count as an overtake.
        /// </summary>
        [SerializeField]
        private float _distanceToTriggerOverTake;

        private RacerPositionUtil _player;
        private RacerPositionUtil[] _opponents;
        /// <summary>
        /// Time.time values before which each kind of event is held back. Each one is pushed
        /// forward by its cooldown whenever its event fires.
        /// </summary>
        private float _nextOpponentOvertakeTime;
        private float _nextOpponentPassTime;
        private float _nextPlayerOvertakeTime;
        private float _nextPlayerPassTime;

        public event EventHandler<EventArgs> OpponentOvertakingPlayer;
        public event EventHandler<EventArgs> PlayerOvertakingOpponent;
        public event EventHandler<EventArgs> OpponentPassingPlayer;
        public event EventHandler<EventArgs> PlayerPassingOpponent;
        public event EventHandler<EventArgs> PlayerTakesTheLead;

        /// <summary>
        /// Pairs a racer with its track position from the previous evaluated frame.
        /// </summary>
        private class RacerPositionUtil
        {
            public AbstractRacer Racer;
            public float LastPosition;

            public RacerPositionUtil(AbstractRacer racer)
            {
                this.Racer = racer;
            }

            /// <summary>
            /// True on the frame the gap to the other racer drops from above distanceForTrigger to
            /// below it, while this racer is behind and faster. Example: with a trigger of 10, a
            /// gap of 12 last frame and 8 now, this racer at 100 doing 30 and the other at 108
            /// doing 25, the result is true. The comparisons are strict, so a gap exactly equal to
            /// the trigger never counts.
            /// </summary>
            public bool IsOvertakingRacer(RacerPositionUtil racer, float distance, float lastDistance, float distanceForTrigger)
            {
                return lastDistance > distanceForTrigger
                    && distance < distanceForTrigger
                    && this.Racer.Velocity > racer.Racer.Velocity
                    && this.Racer.TrackPosition < racer.Racer.TrackPosition;
            }

            /// <summary>
            /// True when this racer was behind last frame and is ahead now. Equal positions on
            /// either frame do not count.
            /// </summary>
            public bool HasPassedRacer(RacerPositionUtil racer)
            {
                return this.LastPosition < racer.LastPosition && this.Racer.TrackPosition > racer.Racer.TrackPosition;
            }

            public void UpdateLastPostition()
            {
                this.LastPosition = this.Racer.TrackPosition;
            }
        }

        private void Start()
        {
            _raceManager.GameStarted += _raceManager_GameStarted;
        }

        private void _raceManager_GameStarted(object sender, System.EventArgs e)
        {
            _player = new RacerPositionUtil(_raceManager.Player);
            // The array size assumes exactly one PlayerRacer in Racers; the loop fills the
            // opponents in list order.
            _opponents = new RacerPositionUtil[_raceManager.Racers.Count - 1];

            var index = 0;

            for (int i = 0; i < _raceManager.Racers.Count; i++)
            {
                if (_raceManager.Racers[i] is PlayerRacer)
                    continue;

                _opponents[index] = new RacerPositionUtil(_raceManager.Racers[i]);
                index++;
            }

            // Every cooldown starts counting at game start, so no event can fire until its
            // cooldown has passed once.
            _nextPlayerPassTime = Time.time + _cooldownForPlayerPassTrigger;
            _nextPlayerOvertakeTime = Time.time + _cooldownForPlayerOvertakeTrigger;
            _nextOpponentPassTime = Time.time + _cooldownForOpponentPassTrigger;
            _nextOpponentOvertakeTime = Time.time + _cooldownForOpponentOvertakeTrigger;
        }

        public void Update()
        {
            // _opponents is built in the GameStarted handler, so Update relies on IsRacing staying
            // false until the game has started.
            if (!_raceManager.IsRacing || _raceManager.IsPaused)
                return;

            for (int i = 0; i < _opponents.Length; i++)
            {
                // Do not evaluate racing notification events if Opponent is finished racing, or hasn't moved in any way this frame.
                if (!_opponents[i].Racer.HasFinishedRace && HasRacerMoved(_opponents[i]))
                {
                    SendNotificationIfOvertakeOccurred(_opponents[i]);
                    SendNotificationIfPassOccurred(_opponents[i]);
                }

                // Every opponent's last position is refreshed, including skipped ones, so the next
                // comparison starts from this frame's position.
                _opponents[i].UpdateLastPostition();
            }

            // The player's last position is updated only after all opponents are checked, because
            // every check reads it.
            _player.UpdateLastPostition();
        }

        private bool HasRacerMoved(RacerPositionUtil data)
        {
            return data.Racer.TrackPosition != data.LastPosition;
        }

        private bool SendNotificationIfOvertakeOccurred(RacerPositionUtil data)
        {
            // Both gaps are absolute values, so the trigger applies in either direction;
            // IsOvertakingRacer decides which racer is behind.
            var distToRacer = Mathf.Abs(data.Racer.TrackPosition - _player.Racer.TrackPosition);
            var lastDistToRacer = Mathf.Abs(data.LastPosition - _player.LastPosition);
            // An opponent overtaking the player is tested first. If it fires, the player check is
            // skipped for this opponent on this frame.
            if (IsOpponentOvertakeEventAllowed() 
                && data.IsOvertakingRacer(_player, distToRacer,lastDistToRacer, _distanceToTriggerOverTake)) 
            {
                _nextOpponentOvertakeTime = Time.time + _cooldownForOpponentOvertakeTrigger;

                OpponentOvertakingPlayer.Raise(this, EventArgs.Empty);
                return true;
            }

            if (IsPlayerOvertakeEventAllowed() && _player.IsOvertakingRacer(data, distToRacer, lastDistToRacer, _distanceToTriggerOverTake))
            {
                _nextPlayerOvertakeTime = Time.time + _cooldownForPlayerOvertakeTrigger;

                PlayerOvertakingOpponent.Raise(this, EventArgs.Empty);
                return true;
            }

            return false;
        }

        private bool SendNotificationIfPassOccurred(RacerPositionUtil data)
        {
            // An opponent passing the player takes precedence over the player passing that same
            // opponent on this frame.
            if (IsOpponentPassEventAllowed() && data.HasPassedRacer(_player))
            {
                _nextOpponentPassTime = Time.time + _cooldownForOpponentPassTrigger;
                OpponentPassingPlayer.Raise(this, EventArgs.Empty);
                return true;
            }

            if (IsPlayerPassEventAllowed() && _player.HasPassedRacer(data))
            {
                _nextPlayerPassTime = Time.time + _cooldownForPlayerPassTrigger;

                // The lead check uses current positions and looks only for an opponent strictly
                // ahead, so a tie counts as leading and finished opponents are included.
                if (IsPlayerInLead())
                {
                    PlayerTakesTheLead.Raise(this, EventArgs.Empty);
                    return true;
                }

                PlayerPassingOpponent.Raise(this, EventArgs.Empty);
                return true;
            }

            return false;
        }

        private bool IsPlayerInLead()
        {
            for (int i = 0; i < _opponents.Length; i++)
            {
                if (_opponents[i].Racer.TrackPosition > _player.Racer.TrackPosition)
                    return false;
            }

            return true;
        }

        private bool IsOpponentOvertakeEventAllowed()
        {
            // Each of these gates opens only once Time.time is strictly past its stored time.
            return Time.time > _nextOpponentOvertakeTime;
        }

        private bool IsOpponentPassEventAllowed()
        {
            return Time.time > _nextOpponentPassTime;
        }

        private bool IsPlayerOvertakeEventAllowed()
        {
            return Time.time > _nextPlayerOvertakeTime;
        }

        private bool IsPlayerPassEventAllowed()
        {
            return Time.time > _nextPlayerPassTime;
        }

        private void OnDestroy()
        {
            if (_raceManager != null)
            {
                _raceManager.GameStarted -= _raceManager_GameStarted;
            }
        }
    } 
}
