/*
 * Links a dropdown to the car's pending language. Each change takes the entry at the same index of
 * _languages, stores it on the version provider, then raises LanguageSelectionChanged.
 */
using System;
using System.Collections.Generic;
using Cars.ToyData;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.Settings
{
	/// <summary>
	/// The language row picked in the dropdown becomes the car's pending language.
	/// </summary>
	public class SetToyLanguageFromDropDown : MonoBehaviour
	{
		[SerializeField] private Dropdown _dropDown;
		[SerializeField] private ToyDataVersionProviderBehaviourContainer _toyDataVersionProvider;
		[SerializeField] private List<string> _languages;

		public event EventHandler<EventArgs> LanguageSelectionChanged;

		private void Awake()
		{
			_dropDown.onValueChanged.AddListener(DropDown_ValueChanged);
		}

		private void DropDown_ValueChanged(int index)
		{
			// _languages is indexed directly, so it needs at least as many entries as the dropdown
			// has options.
			_toyDataVersionProvider.PendingLanguage = _languages[index];
			LanguageSelectionChanged.Raise(this, EventArgs.Empty);
		}

		private void OnDestroy()
		{
			_dropDown.onValueChanged.RemoveListener(DropDown_ValueChanged);
		}
	}
}
