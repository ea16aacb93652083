/*
 * Turns the entry into, or exit from, one named Animator state into a parameterless Reported event
 * that other components can react to. Both behaviours hash _stateName once in Awake, listen to an
 * AnimatorStateChangedReporterBehaviour, and report only when the state's short name hash matches.
 * They unsubscribe in OnDestroy.
 */
using System;
using UnityEngine;
using Attributes;
using ModulePresentationV2;

namespace Cars
{
      namespace AnimatorUtilities
      {
          public class ReportOnAnimatorStateEnteredBehaviour : AbstractMonitorBehaviour
          {   
              [Require]
              [SerializeField]
              private AnimatorStateChangedReporterBehaviour _animatorStateChangedReporter;

              [SerializeField]
              private string _stateName;
              private int _stateNameHash;

              private void Awake ()
              {
                  // shortNameHash omits the layer path, so _stateName must be the bare state name,
                  // for example Idle rather than Base Layer.Idle.
                  _stateNameHash = Animator.StringToHash (_stateName);
                  _animatorStateChangedReporter.StateEntered += _animatorStateChangedReporter_StateEntered;

              }

              private void _animatorStateChangedReporter_StateEntered (object sender, AnimatorStateChangedEventArgs e)
              {
                  // Entries into every other state are ignored.
                  if(e.StateInfo.shortNameHash == _stateNameHash) {
                      OnReported (EventArgs.Empty);
                  }      
              }

              private void OnDestroy ()
              {
                  // Unity's equality treats a destroyed reporter as null, so no unsubscribe is
                  // tried on it.
                  if (_animatorStateChangedReporter != null) {
                      _animatorStateChangedReporter.StateEntered -= _animatorStateChangedReporter_StateEntered;
                  }
              }
          }

          public class ReportOnAnimatorStateExitedBehaviour : AbstractMonitorBehaviour
          {
              [Require]
              [SerializeField]
              private AnimatorStateChangedReporterBehaviour _animatorStateChangedReporter;

              [SerializeField]
              private string _stateName;
              private int _stateNameHash;

              private void Awake ()
              {
                  // Same hashing as the entered variant: the bare state name is expected.
                  _stateNameHash = Animator.StringToHash (_stateName);
                  _animatorStateChangedReporter.StateExited += AnimatorStateChangedReporterOnStateExited;
              }

              private void AnimatorStateChangedReporterOnStateExited (object sender, AnimatorStateChangedEventArgs animatorStateChangedEventArgs)
              {
                  // Only exits from the configured state are reported.
                  if(animatorStateChangedEventArgs.StateInfo.shortNameHash == _stateNameHash) {
                      OnReported (EventArgs.Empty);
                  }   
              }

              private void OnDestroy ()
              {
                  if (_animatorStateChangedReporter != null) {
                      _animatorStateChangedReporter.StateExited -= AnimatorStateChangedReporterOnStateExited;
                  }
              }
          }
      }
}
