/*
 * Spawns tappable repair icons into a container on a timer while the game runs. Initialize must be
 * called first. It stores the game manager, reads the spawn interval and repair types from the
 * strategy, and subscribes to the start, pause, unpause and finish events that toggle _paused.
 * Each spawn takes a None icon if null blocks are pending and otherwise the provider's next icon;
 * it tracks the icon in _activeIcons and raises RepairIconCreated. When the game finishes, every
 * tracked icon is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ModulePresentationV2;
using System;

namespace Cars.PitStopPanic
{
	public class RepairIconSpawnerTrayManagerBehaviour : MonoBehaviour 
	{
		[SerializeField]
		private RepairIconDataProviderBehaviour _repairIconProvider = null;

        [SerializeField]
        private int _defaultRepairIconValue = 1;

        [SerializeField]
		private GameObject _tappableIconPrefab = null;

		[SerializeField]
		private RectTransform _spawnContainer = null;

		[SerializeField]
		private float _iconPadding = 0;

		private float _timeBetweenSpawns = 0;

		private float _startingX = 0;

		/// <summary>
		/// Number of None icons still owed to the tray; AddNullBlock adds one, and each spawn uses
		/// one up before any normal icon.
		/// </summary>
		private int _nullBlocks = 0;

		private float _lastSpawnTime = 0;
		private PitStopPanicGameManagerBehaviour _gameManager;

        private bool _paused = true;

		private List<RepairType> _uniqueRepairTypes;

        private List<TappableRepairIconBehaviour> _activeIcons = new List<TappableRepairIconBehaviour>();

        public float IconPadding
        {
            get { return _iconPadding; }
        }

        public float TimeBetweenSpawning
        {
            get { return _timeBetweenSpawns; }
        }

        public List<TappableRepairIconBehaviour> SpawnedRepairIcons
        {
            get { return _activeIcons; }
        }

		public event EventHandler<SpawnerTappableIconEventArgs> RepairIconCreated;

		public event EventHandler<SpawnerTappableIconEventArgs> RepairIconDestroyed;

		private void _gameManager_GameStarted (object sender, EventArgs e)
		{
			_paused = false;
		}

		private void _gameManager_Paused (object sender, EventArgs e)
		{
			_paused = true;
		}

		private void _gameManager_UnPaused (object sender, EventArgs e)
		{
			_paused = false;
		}

		public void Initialize(PitStopPanicGameManagerBehaviour gameManager, PitStopPanicGameStrategy strategy)
		{
			_gameManager = gameManager;

			_paused = true;

			_nullBlocks = 0;

			_startingX = -_spawnContainer.rect.width;

			TappableRepairIconBehaviour.Reset();

            SetSpawnerSettings(strategy);

            _gameManager.GameStarted += _gameManager_GameStarted;
            _gameManager.GameFinished += GameManager_GameFinished;
			_gameManager.Paused += _gameManager_Paused;
			_gameManager.UnPaused += _gameManager_UnPaused;
        }

        public void SetSpawnerSettings(PitStopPanicGameStrategy strategy)
        {
            _uniqueRepairTypes = strategy.UniquePartTypes;

            _timeBetweenSpawns = strategy.TimeBetweenRepairIconSpawning;
        }

		private void GameManager_GameFinished(object sender, EventArgs e)
		{
			_paused = true;

			Reset ();
		}

		private void Reset()
		{
			for (int i = 0; i < _activeIcons.Count; i++)
			{
				// Deactivating hides the icon at once, because Destroy only takes effect at the
				// end of the frame.
				_activeIcons[i].gameObject.SetActive(false);
				Destroy (_activeIcons [i].gameObject);
			}

			_activeIcons.Clear ();
			_activeIcons = new List<TappableRepairIconBehaviour> ();
			TappableRepairIconBehaviour.Reset ();
		}

        public void AddNullBlock()
        {
            _nullBlocks++;
        }

		private void SpawnIcon()
		{
			RepairIconData repairIcon;

            if (_nullBlocks > 0)
            {
				repairIcon = _repairIconProvider.GetSpecificRepairIcon (RepairType.None);
                _nullBlocks--;
            }
            else
            {
				repairIcon = _repairIconProvider.GetNextTrayRepairIcon(_uniqueRepairTypes);
            }

            TappableRepairIconBehaviour iconBehaviour = Instantiate(_tappableIconPrefab).GetComponent<TappableRepairIconBehaviour>();
			// Adding the icon to _activeIcons before raising RepairIconCreated lets listeners find
			// it in SpawnedRepairIcons.
			_activeIcons.Add(iconBehaviour);
			iconBehaviour.InitializeIcon(repairIcon.RepairType, repairIcon.ActiveSprite, repairIcon.InactiveSprite, _defaultRepairIconValue);
			iconBehaviour.transform.SetParent(_spawnContainer);

			// An icon starts one icon width left of the negative container width; a container 800
			// wide and an icon 100 wide give x = -900.
			iconBehaviour.transform.localPosition = new Vector3(_startingX - iconBehaviour.GetComponent<RectTransform>().sizeDelta.x,
				0, 0);

			iconBehaviour.transform.localScale = Vector3.one;
			iconBehaviour.Spawner = this;

			RepairIconCreated.Raise(this, new SpawnerTappableIconEventArgs(iconBehaviour));
		}

		public void DestroyIcon(TappableRepairIconBehaviour icon)
		{
			// Raised before Destroy, so subscribers can unhook from the icon's events while it
			// still exists; an untracked icon is still destroyed.
			RepairIconDestroyed.Raise (this, new SpawnerTappableIconEventArgs(icon));

			int iconIndex = _activeIcons.IndexOf (icon);
			if (iconIndex >= 0)
			{
				_activeIcons.RemoveAt (iconIndex);
			}

			Destroy (icon.gameObject);
		}

		private void Update()
		{
			// Spawns at most once per frame, and _lastSpawnTime takes the current time rather than
			// adding the interval. With a 1.5 s interval and a frame at 1.52 s, the next spawn
			// waits until after 3.02 s. Pauses do not move _lastSpawnTime, so the first frame
			// after starting or unpausing spawns at once if the interval has already passed.
			if (!_paused && Time.time - _lastSpawnTime > _timeBetweenSpawns)
            {
                SpawnIcon();

                _lastSpawnTime = Time.time;
			}
		}

        private void OnDestroy()
        {
			if (_gameManager != null)
			{
				_gameManager.GameStarted -= _gameManager_GameStarted;
				_gameManager.GameFinished -= GameManager_GameFinished;
				_gameManager.Paused -= _gameManager_Paused;
				_gameManager.UnPaused -= _gameManager_UnPaused;
			}
        }
	}

	/// <summary>
	/// Passes along the icon that was just created or is about to be destroyed.
	/// </summary>
	public class SpawnerTappableIconEventArgs : EventArgs
	{
		public SpawnerTappableIconEventArgs(TappableRepairIconBehaviour icon)
		{
			RepairIcon = icon;
		}

		public TappableRepairIconBehaviour RepairIcon { get; set; }
	}
}
