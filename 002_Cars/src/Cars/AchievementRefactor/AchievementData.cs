/*
 * Inspector-edited record for one achievement: localization keys for its name and description, the
 * key its progress is stored under, a full and a shadow sprite, and whether it is a trophy. The
 * getters only expose the serialized fields.
 */
using System;
using ValneRen;
using UnityEngine;
namespace Cars.AchievementRefactor
{

	[Serializable]
	public class AchievementData
	{
		[SerializeField]
		private string _nameLocalizationKey;
		[SerializeField]
		private string _descLocalizationKey;

		/// <summary>
		/// Must be unique across the asset, since AchievementsScriptableObject adds it to a
		/// dictionary keyed by this value.
		/// </summary>
		[SytavanPrefAttribute]
		[SerializeField]
		private string _key;

		[SerializeField]
		private Sprite _image;
        [SerializeField]
        private Sprite _shadowImage;

		[SerializeField]
		private bool _isTrophy;

		public string Key
		{
			get
			{
				return this._key;
			}
		}

		public Sprite Image
		{
			get
			{
				return this._image;
			}
		}

        public Sprite ShadowImage
        {
            get
            {
                return this._shadowImage;
            }
        }

        public string LocalizationKey
		{
			get
			{
				return this._nameLocalizationKey;
			}
		}

		public string DescriptionLocalizationKey
		{
			get
			{
				return this._descLocalizationKey;
			}
		}

		public bool Trophy
		{
			get
			{
				return this._isTrophy;
			}
		}
	}
}
