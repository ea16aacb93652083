/*
 * Fills a draggable source list with one entry per animation in a manifest category. On Start, or
 * any later PopulateContent call, it clears the source container and fetches the category's
 * manifest entries from the provider. It sorts them by localized name and instantiates a
 * configured prefab copy for each, adding it to the container. Every new draggable is announced
 * through DraggableCreated, which is how BundleIDSequencePlayerBehaviour collects them.
 * FinishedPopulating follows once the list is built.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;
using Cars.UI;
using Cars.UI.Draggable;
using Cars.Animation;
using System;

namespace Cars.Studio
{
	public class CategoryContentPopulatorBehaviour : MonoBehaviour
	{
		[SerializeField]
		private string _manifestKey;

		/// <summary>
		/// Replaced wholesale by each PopulateContent call with whatever the provider returns,
		/// which may be null.
		/// </summary>
		private List<AnimationManifestData> _manifestDataList;

        [SerializeField]
        private DraggableObjectContainerListBehaviour _draggableSourceContainer;

        [SerializeField]
        private DraggableAnimationEventBehaviour _draggableEventPrefab;

        [SerializeField]
        private AnimationManifestProviderBehaviour _animationManifestProvider;

        [SerializeField]
        private RectTransform _contentRect;

        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private Canvas _canvas;

		[SerializeField]
		private GameObject _draggableSpace;

		public List<DraggableAnimationEventBehaviour> InstantiatedDraggables { get { return _instantiatedDraggables; } }

		private List<DraggableAnimationEventBehaviour> _instantiatedDraggables;

		public event EventHandler<DraggableCreatedEventArgs> DraggableCreated;
		public event EventHandler<EventArgs> FinishedPopulating;

		void Start()
		{
			_instantiatedDraggables = new List<DraggableAnimationEventBehaviour>();
			_manifestDataList = new List<AnimationManifestData>();

			PopulateContent(_manifestKey);
		}

		public void PopulateContent(string manifestKey)
		{
			_draggableSourceContainer.Clear();
			_manifestDataList = _animationManifestProvider.GetAnimationsByCategory(manifestKey);

			// A null result leaves the container empty but still resets the scroll position and
			// raises FinishedPopulating.
			if (_manifestDataList != null)
			{
				_manifestDataList.Sort(delegate(AnimationManifestData x, AnimationManifestData y)
				{
					// Sorting uses the translated names rather than the raw keys, and
					// string.Compare orders them by the current culture's rules.
					return string.Compare(ScriptLocalization.Get(x.Key), ScriptLocalization.Get(y.Key));
				});

				for (int i = 0; i < _manifestDataList.Count; i++)
				{
					DraggableAnimationEventBehaviour evtObj = CreateDraggable(_manifestDataList[i]);

					_draggableSourceContainer.AddObject(evtObj, -1);
				}
			}

			// In a ScrollRect, a vertical normalized position of 1 is the top, so the refreshed
			// list shows its first entry.
			_scrollRect.verticalNormalizedPosition = 1;
			FinishedPopulating.Raise(this);
		}

		public DraggableAnimationEventBehaviour CreateDraggable(AnimationManifestData data)
		{
			DraggableAnimationEventBehaviour evtObj = Instantiate<DraggableAnimationEventBehaviour>(_draggableEventPrefab);

			string locKey = ScriptLocalization.Get(data.Key);

			evtObj.BundleID = (int)data.BundleId;
			evtObj.Data = data;
			evtObj.ButtonText = string.Format("{0}", locKey);
			// The object name joins bundle ID and localized text, for example "17 Wave".
			evtObj.name = evtObj.BundleID + " " + locKey;
			evtObj.Canvas = _canvas;
			evtObj.DraggableSpace = _draggableSpace;
			evtObj.ContentContainer = _contentRect.gameObject;
			evtObj.ScrollRect = _scrollRect;

			// After parenting, scale is reset to one and z is zeroed, so the instance sits flat in
			// the content layout whatever the prefab's own transform.
			evtObj.transform.SetParent(_contentRect);
			evtObj.transform.localScale = Vector2.one;
			evtObj.transform.localPosition = new Vector3(evtObj.transform.localPosition.x, evtObj.transform.localPosition.y, 0f);

			DraggableCreatedEventArgs args = new DraggableCreatedEventArgs();
			args.Draggable = evtObj;
			// Raised before PopulateContent adds the object, so listeners receive the draggable
			// before it is in the source container.
			DraggableCreated.Raise(this, args);

			return evtObj;
		}

		private void ClearAllInstatiatedDraggables()
		{
			foreach (DraggableAnimationEventBehaviour draggable in _instantiatedDraggables)
				Destroy(draggable.gameObject);

			_instantiatedDraggables.Clear();
		}
	}

	public class DraggableCreatedEventArgs : EventArgs
	{
		public DraggableAnimationEventBehaviour Draggable;
	}
}
