/*
 * Turns the draggables arranged in _draggablesContainer into a list of bundle IDs and plays that
 * list through the animation controller. GenerateCompiledSequence rebuilds _compiledSequence in
 * container order and announces it. Each PlayAnimationSequence call plays the head entry and
 * removes it, so one call advances the sequence by a single animation. The completion handler
 * unsubscribes itself and raises AnimationFinished; once the list is empty, it also raises
 * ScriptFinished and sets a blackboard bool. Draggables made by the category populators are
 * collected as they are created.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Cars.Utils;
using NodeCanvas.Framework;
using Cars.Animation;
using Cars.UI.Draggable;
using Cars.ToyAdapter;

namespace Cars.Studio
{
	public class BundleIDSequencePlayerBehaviour : MonoBehaviour
	{
		[SerializeField]
		private LMQToyAnimationControllerContainerBehaviour _animationController;

		[SerializeField]
		private List<CategoryContentPopulatorBehaviour> _contentPopulators;

		[SerializeField]
		private AbstractDraggableObjectContainerBehaviour _draggablesContainer;

		[SerializeField]
		private LMQToyAdapterContainerBehaviour _lmqToyAdapterContainer;

		[SerializeField]
		private RectTransform _contentRect;

		[SerializeField]
		private Canvas _canvas;

		[SerializeField]
		private Blackboard _blackboard;

		[SerializeField]
		private string _scriptFinishedBoolName;

		private List<DraggableAnimationEventBehaviour> _draggables = new List<DraggableAnimationEventBehaviour>();
		private List<UshortObjectPair> _ushortObjectPairs = new List<UshortObjectPair>();

		private DraggableAnimationEventBehaviour _currentDraggable;

		/// <summary>
		/// Bundle IDs still to play, in container order; PlayAnimationSequence consumes it from the
		/// front.
		/// </summary>
		private List<ushort> _compiledSequence;

		public event EventHandler<PlayingAnimationSequenceEventArgs> PlayingAnimations;
		public event EventHandler<EventArgs> AnimationFinished;
		public event EventHandler<EventArgs> ScriptFinished;
		public event EventHandler<PlayingAnimationSequenceEventArgs> NewSequenceGenerated;

		private void Awake()
		{
			_compiledSequence = new List<ushort>();

			foreach (CategoryContentPopulatorBehaviour populator in _contentPopulators)
				populator.DraggableCreated += Populator_DraggableCreated;
		}

		void Populator_DraggableCreated(object sender, DraggableCreatedEventArgs e)
		{
			DraggableAnimationEventBehaviour draggable = e.Draggable;
			_draggables.Add(draggable);
		}

		public void GenerateCompiledSequence()
		{
			_compiledSequence.Clear();

			foreach (AbstractDraggableObjectBehaviour draggable in _draggablesContainer.DraggableObjects)
			{
				// Each container item must carry a DraggableAnimationEventBehaviour; its int
				// BundleID is cast to ushort, so values above 65535 wrap.
				DraggableAnimationEventBehaviour eventObj = draggable.GetComponent<DraggableAnimationEventBehaviour>();
				_compiledSequence.Add((ushort)eventObj.BundleID);
			}

			// The args hold this same list, not a copy, so handlers see entries later removed by
			// PlayAnimationSequence.
			NewSequenceGenerated.Raise(this, new PlayingAnimationSequenceEventArgs(_compiledSequence));
		}

		public List<AnimationManifestData> GetScriptAsAnimationManifestDataList()
		{
			List<AnimationManifestData> manifestList = new List<AnimationManifestData>();
			// The foreach casts each container item to DraggableAnimationEventBehaviour, so every
			// item must be one.
			foreach (DraggableAnimationEventBehaviour draggable in _draggablesContainer.DraggableObjects)
				manifestList.Add(draggable.Data);

			return manifestList;
		}

		private Vector2 GetPositionInRect(Vector3 point)
		{
			Vector2 result;

			RectTransformUtility.ScreenPointToLocalPointInRectangle(_contentRect, _canvas.worldCamera.WorldToScreenPoint(point), _canvas.worldCamera, out result);

			return result;
		}

		#region Player

		public void PlayAnimationSequence()
		{
			// With an empty sequence nothing is raised or played.
			if (_compiledSequence.Count > 0)
			{
				PlayingAnimations.Raise(this, new PlayingAnimationSequenceEventArgs(_compiledSequence));
				// Subscribed for each step and removed again in the handler, so each step handles
				// one completion.
				_animationController.AnimationComplete += _animationController_AnimationComplete;
				_animationController.PlayAnimation((ushort)(_compiledSequence[0]), true);
				_compiledSequence.RemoveAt(0);
			}

		}

		void _animationController_AnimationComplete(object sender, UShortEventArgs e)
		{
			AnimationFinished.Raise();
			UnregisterAnimationCompleteCallback();

			// The head entry is removed when it starts, so with [12, 40] the first completion
			// leaves [40] and does not finish the script; the completion after 40 does.
			if (_compiledSequence.Count <= 0)
			{
				ScriptFinished.Raise();
				// Exposes completion to the NodeCanvas blackboard as well as through the event.
				_blackboard.SetValue(_scriptFinishedBoolName, true);
			}
		}

		private void UnregisterAnimationCompleteCallback()
		{
			_animationController.AnimationComplete -= _animationController_AnimationComplete;
		}

		private void OnDestroy()
		{
			if (_contentPopulators != null)
			{
				foreach (CategoryContentPopulatorBehaviour populator in _contentPopulators)
				{
					if (populator != null)
						populator.DraggableCreated -= Populator_DraggableCreated;
				}
			}

			_ushortObjectPairs.Clear();
		}
		#endregion
	}

	/// <summary>
	/// Carries a reference to the player's live sequence list.
	/// </summary>
	public class PlayingAnimationSequenceEventArgs : EventArgs
	{
		public List<ushort> AnimationSequence;

		public PlayingAnimationSequenceEventArgs(List<ushort> sequence)
		{
			AnimationSequence = sequence;
		}
	}

	[Serializable]
	public class UshortObjectPair
	{
		public GameObject DraggableObject;
		public ushort AnimationId { get; set; }
	}

}
