using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Knows the league's pages and the named controls on them. It sits on the object that holds the
/// pages and, in Awake, registers every object below it by name, inactive ones included, so the
/// pages can start hidden. A page is shown together with the menu objects above it, which is how a
/// play mode page shows inside the play menu with its toggles.
/// </summary>
public class PageManager : MonoBehaviour
{
	public static PageManager Instance;

	/// <summary>Country name, as the register page's dropdown offers it, to country code.</summary>
	public Dictionary<string, string> countryDictionary = new Dictionary<string, string> {
		{ "Indonesia", "ID" }, { "Malaysia", "MY" }, { "Singapore", "SG" }, { "Thailand", "TH" },
		{ "Philippines", "PH" }, { "Vietnam", "VN" }, { "Japan", "JP" }, { "Australia", "AU" },
		{ "United Kingdom", "GB" }, { "United States", "US" }
	};

	Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
	Dictionary<string, object> elements = new Dictionary<string, object>();
	GameObject shownPage;

	void Awake() {
		Instance = this;
		Register(transform);

		Dropdown countries = GetDropDownGameObject("RegisterPage_Country_DropDown").dropDownRef;
		foreach (string country in countryDictionary.Keys) {
			countries.options.Add(new Dropdown.OptionData(country));
		}
	}

	void Register(Transform _parent) {
		for (int i = 0; i < _parent.childCount; i++) {
			objects[_parent.GetChild(i).gameObject.name] = _parent.GetChild(i).gameObject;
			Register(_parent.GetChild(i));
		}
	}

	/// <summary>Wrappers are made once per name, so what they keep (a picture URL) stays.</summary>
	T GetElement<T>(string _name, Func<GameObject, T> _create) {
		if (!elements.ContainsKey(_name)) {
			elements[_name] = _create(objects[_name]);
		}
		return (T) elements[_name];
	}

	public TextGameObject GetTextGameObject(string _name) { return GetElement(_name, _go => new TextGameObject(_go)); }
	public ImageGameObject GetImageGameObject(string _name) { return GetElement(_name, _go => new ImageGameObject(_go)); }
	public ButtonGameObject GetButtonGameObject(string _name) { return GetElement(_name, _go => new ButtonGameObject(_go)); }
	public ToggleGameObject GetToggleGameObject(string _name) { return GetElement(_name, _go => new ToggleGameObject(_go)); }
	public InputFieldGameObject GetInputfieldGameObject(string _name) { return GetElement(_name, _go => new InputFieldGameObject(_go)); }
	public DropDownGameObject GetDropDownGameObject(string _name) { return GetElement(_name, _go => new DropDownGameObject(_go)); }

	public void ShowPage(string _name) {
		shownPage = objects[_name];
		for (Transform page = shownPage.transform; page != transform; page = page.parent) {
			page.gameObject.SetActive(true);
		}
	}

	/// <summary>Hides the page shown and the menu objects above it.</summary>
	public void HidePage() {
		for (Transform page = shownPage ? shownPage.transform : transform; page != transform; page = page.parent) {
			page.gameObject.SetActive(false);
		}
		shownPage = null;
	}

	/// <summary>Keeps the picture's URL on the image; the picture itself is not downloaded here.</summary>
	public void ChangeUserImage(string _name, string _url) {
		GetImageGameObject(_name).imageURL = _url;
	}
}
