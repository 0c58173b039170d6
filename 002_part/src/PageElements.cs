using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The wrappers PageManager hands out for the named controls of the league's pages: the control's
/// object and its UI component.
/// </summary>
public class TextGameObject
{
	public GameObject textGO;

	public TextGameObject(GameObject _go) { textGO = _go; }

	public void SetText(string _text) { textGO.GetComponent<Text>().text = _text; }
}

public class ImageGameObject
{
	public GameObject imageGO;
	public string imageURL;

	public ImageGameObject(GameObject _go) { imageGO = _go; }
}

public class ButtonGameObject
{
	public GameObject buttonGO;
	public Button buttonRef;

	public ButtonGameObject(GameObject _go) { buttonGO = _go; buttonRef = _go.GetComponent<Button>(); }
}

public class ToggleGameObject
{
	public Toggle toggleRef;

	public ToggleGameObject(GameObject _go) { toggleRef = _go.GetComponent<Toggle>(); }
}

public class InputFieldGameObject
{
	public InputField inputFieldRef;

	public InputFieldGameObject(GameObject _go) { inputFieldRef = _go.GetComponent<InputField>(); }

	/// <summary>Sets the text as code does, without ending an edit.</summary>
	public void SetInputFieldString(string _text) { inputFieldRef.text = _text; }
}

public class DropDownGameObject
{
	public Dropdown dropDownRef;

	public DropDownGameObject(GameObject _go) { dropDownRef = _go.GetComponent<Dropdown>(); }

	/// <summary>The text of the option chosen, or empty when there is none.</summary>
	public string GetText() {
		return dropDownRef.value < dropDownRef.options.Count ? dropDownRef.options[dropDownRef.value].text : string.Empty;
	}
}
