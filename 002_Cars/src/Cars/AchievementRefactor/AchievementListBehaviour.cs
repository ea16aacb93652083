/*
 * Builds a scrollable list of achievement tiles and shows an info panel for the one the player
 * taps. Start instantiates one tile per entry whose Trophy flag matches _isTrophyDisplay, hands it
 * the ScrollRect and subscribes to its click and scroll-start events. A click selects that tile,
 * deselects the previous one, fills the header and description with localized text and animates
 * the panel in. Dragging the selected tile or moving the list closes the panel again.
 */
namespace Cars.AchievementRefactor
{
	using System;
	using System.Collections.Generic;
	using Cars.Achievements;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public class AchievementListBehaviour : MonoBehaviour
	{
		[SerializeField]
		private AchievementsScriptableObject _data;

		[SerializeField]
		private RectTransform _contentTransform;

		[SerializeField]
		private AbstractClickableAchievementBehaviour _achievementPrefab;

		[SerializeField]
		private ScrollRect _scrollRect;

		[SerializeField]
		private Animator _infoAnimator;

		[SerializeField]
		private Text _infoHeader;

		[SerializeField]
		private Text _infoDescription;

		[SerializeField]
		private bool _isTrophyDisplay;

		private AbstractClickableAchievementBehaviour _clickedAchievement;
		private List<AbstractClickableAchievementBehaviour> _achievements = new List<AbstractClickableAchievementBehaviour>();

		/// <summary>
		/// True when the click landed while the list still had scroll velocity. It stops the value
		/// changes from that ongoing motion from closing the panel at once, and it is cleared when
		/// a tile drag begins.
		/// </summary>
		private bool _selectedWhileScrolling;

		public AbstractClickableAchievementBehaviour ClickedAchievement
		{
			get
			{
				return this._clickedAchievement;
			}
		}

		public event EventHandler<EventArgs> AchievementClicked;

		private void Start()
		{
			for (int i = 0; i < this._data.AchievementData.Length; i++)
			{
				if (this._data.AchievementData[i].Trophy != this._isTrophyDisplay)
					continue;

				AbstractClickableAchievementBehaviour achievement = Instantiate<AbstractClickableAchievementBehaviour>(this._achievementPrefab);
				// worldPositionStays false lets the tile take its position and scale from the
				// content layout.
				achievement.RectTransform.SetParent(this._contentTransform, false);
				achievement.ScrollRect = this._scrollRect;
				achievement.SetFromAchievementData(this._data.AchievementData[i]);
				achievement.OnClick += this.Achievement_OnClick;
				achievement.OnBeginScroll += this.Achievement_OnBeginScroll;

				this._achievements.Add(achievement);
			}

			this._scrollRect.onValueChanged.AddListener(this._scrollRect_onValueChanged);
		}

		private void Achievement_OnClick(object sender, EventArgs e)
		{
			AbstractClickableAchievementBehaviour selectedAchievement = sender as AbstractClickableAchievementBehaviour;

			// Only one tile is selected at a time; clicking the already selected tile again keeps
			// it selected.
			if (this._clickedAchievement != null && this._clickedAchievement != selectedAchievement)
			{
				this._clickedAchievement.SetSelected(false);
			}

			this._selectedWhileScrolling = this._scrollRect.velocity.magnitude > 0f;

			this._clickedAchievement = selectedAchievement;

			selectedAchievement.SetSelected(true);

			this.AchievementClicked.Raise(this, EventArgs.Empty);

			this.SetInfoForClickedAchievement();

			this._infoAnimator.SetBool("on", true);
		}

		private void Achievement_OnBeginScroll(object sender, EventArgs e)
		{
			AbstractClickableAchievementBehaviour scrolledAchievement = sender as AbstractClickableAchievementBehaviour;
			this._selectedWhileScrolling = false;
			// The tile stays in _clickedAchievement here. With the flag now false, the next scroll
			// value change clears it.
			if (scrolledAchievement == this._clickedAchievement)
			{
				this._clickedAchievement.SetSelected(false);
				this._infoAnimator.SetBool("on", false);
			}
		}

		private void _scrollRect_onValueChanged(Vector2 value)
		{
			if (this._clickedAchievement != null && !this._selectedWhileScrolling)
			{
				this._clickedAchievement.SetSelected(false);
				this._clickedAchievement = null;
				this._infoAnimator.SetBool("on", false);
			}
		}

		private void SetInfoForClickedAchievement()
		{
			// DataByKey throws if the tile's key is not in the asset's lookup.
			AchievementData achievementData = this._data.DataByKey(this._clickedAchievement.AchievementKey);
			this._infoHeader.text = I2.Loc.ScriptLocalization.Get(achievementData.LocalizationKey);
			this._infoDescription.text = I2.Loc.ScriptLocalization.Get(achievementData.DescriptionLocalizationKey);
		}

		private void OnDestroy()
		{
			for (int i = 0; i < this._achievements.Count; i++)
			{
				// Unity's null check also skips tiles that were destroyed before this list.
				if (this._achievements[i] != null)
				{
					this._achievements[i].OnClick -= this.Achievement_OnClick;
				}
			}
		}
	}
}
