/*
 * Loads an animation manifest from a binary file in persistent storage, whose file name is read
 * from player prefs, and indexes its entries by the categories set in the inspector. Awake loads
 * it once, and GenerateManifest can also be called directly; either way ManifestLoaded is raised
 * afterwards. FilterCategories builds the per-category lists and also trims the manifest's Data
 * list to entries in at least one configured category, so GetAnimations and
 * GetAnimationsByCategory both see only filtered data. Consumers such as the random players read
 * the category lists in their Start.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WelvaFen;
using UnityEngine;
using ModulePresentationV2.Game;

namespace Cars.Animation
{
	
	public class AnimationManifestProviderBehaviour : MonoBehaviour
	{
		#region Events

		public event EventHandler<EventArgs> ManifestLoaded;
		#endregion
		#region Data
		[SerializeField]
		ValneRen.SytavanPrefEnumSelector _manifestPath;
		[SerializeField]
		List<string> _categories = new List<string>();

		AnimationManifest _manifest;

		Dictionary<string, AnimationManifestData> _animationByKey = new Dictionary<string, AnimationManifestData>();

		Dictionary<string, List<AnimationManifestData>> _animationsByCategory = new Dictionary<string, List<AnimationManifestData>>();
		
		bool _manifestLoaded;
		#endregion

		#region Public

		public bool ManifestFullyLoaded
		{
			get
			{
				return _manifestLoaded;
			}
		}
		#endregion

		#region Public

		void Awake()
		{
			if(!_manifestLoaded)
			{
				GenerateManifest();
			}
		}

		public void GenerateManifest()
		{
			_manifest = LoadManifest();

			FilterCategories();

			// The flag is set even when no file was found, so ManifestFullyLoaded reports
			// completion while the lookups are empty.
			_manifestLoaded = true;
			if(ManifestLoaded != null)
			{
				ManifestLoaded.Raise();
			}
		}

		public AnimationManifestData GetAnimationByKey(string key)
		{
			if(_animationByKey.ContainsKey(key))
			{
				return _animationByKey[key];
			}

			return null;
		}

		public List<AnimationManifestData> GetAnimations()
		{
			return _manifest.Data;
		}

		public List<AnimationManifestData> GetAnimationsByCategory(string category)
		{	
			// Returns the stored list itself rather than a copy; a category that is not configured
			// or matched no entries gives null.
			if(_animationsByCategory.ContainsKey(category))
			{
				return _animationsByCategory[category];
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns null when the file does not exist, and FilterCategories then has nothing
		/// to filter.
		/// </summary>
		AnimationManifest LoadManifest()
		{
			string manifestFilename = ValneRen.PlayerPrefsAdapter.GetString(_manifestPath.Key);
			string path = Path.Combine(Application.persistentDataPath, manifestFilename);
			if (File.Exists(path))
			{
				byte[] manifestBytes = File.ReadAllBytes(path);
				var serializer = new BinarySerializer();
				var manifest = serializer.Deserialize<AnimationManifest>(manifestBytes);

				return manifest;
			}
			
			return null;
		}

		void FilterCategories()
		{
			if(_manifest == null)
			{
				return;
			}

			// Walks backwards so removing the current entry does not shift entries still to be
			// visited: with Data [A, B, C] and B in no category, index 1 is removed and index 0
			// still points at A. It also means each category list ends up in reverse manifest
			// order, so A and C both in one category give [C, A].
			for(int index = _manifest.Data.Count-1; index >= 0; index--)
			{
				bool inCategory = false;
				// An entry that matches several configured categories is added to each of their
				// lists, and a category name listed twice adds it twice.
				for(int catIndex = 0; catIndex < _categories.Count; catIndex++)
				{
					if(AnimationInCategory(_manifest.Data[index], _categories[catIndex]))
					{
						inCategory = true;

						AddAnimationToCategoryLookup(_categories[catIndex], _manifest.Data[index]);
					}
				}
				
				// With no categories configured, nothing is removed and no category lists are
				// built.
				if(!inCategory
					&& _categories.Count > 0)
				{
					//Remove items that don't exist in any categories
					_manifest.Data.Remove(_manifest.Data[index]);
				}
			}
		}

		void AddAnimationToCategoryLookup(string category, AnimationManifestData data)
		{
			if(!_animationsByCategory.ContainsKey(category))
			{
				_animationsByCategory.Add(category, new List<AnimationManifestData>());
			}
			_animationsByCategory[category].Add(data);
		}

		void BuildManifestLookup()
		{
			for(int index = 0; index < _manifest.Data.Count; index++)
			{
				_animationByKey.Add(_manifest.Data[index].Key, _manifest.Data[index]);
			}
		}

		/// <summary>
		/// C# string equality is ordinal, so category names must match exactly, including case.
		/// </summary>
		static bool AnimationInCategory(AnimationManifestData animData, string category)
		{
			for(int catIndex = 0; catIndex < animData.Categories.Length; ++catIndex)
			{
				if(category == animData.Categories[catIndex])
				{
					return true;
				}
			}

			return false;
		}
		#endregion
	}
}
