using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Wires the league's controls to their handlers and reads the input fields, by control name.
/// Each Set...CallBack replaces what the control called before, because the pages wire the same
/// controls again on every visit.
/// </summary>
public class IOManager : MonoBehaviour
{
	public static IOManager Instance;

	void Awake() {
		Instance = this;
	}

	public void SetButtonCallBack(string _name, UnityAction _callBack) {
		SetCustomCallBack(PageManager.Instance.GetButtonGameObject(_name).buttonRef, _callBack);
	}

	public void SetCustomCallBack(Button _button, UnityAction _callBack) {
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(_callBack);
	}

	public void SetToggleCallBack(string _name, UnityAction<bool> _callBack) {
		Toggle toggle = PageManager.Instance.GetToggleGameObject(_name).toggleRef;
		toggle.onValueChanged.RemoveAllListeners();
		toggle.onValueChanged.AddListener(_callBack);
	}

	/// <summary>The callback gets the text when the player ends editing the field.</summary>
	public void SetInputFieldCallBack(string _name, UnityAction<string> _callBack) {
		InputField field = PageManager.Instance.GetInputfieldGameObject(_name).inputFieldRef;
		field.onEndEdit.RemoveAllListeners();
		field.onEndEdit.AddListener(_callBack);
	}

	public string GetInputFieldDataString(string _name) {
		return PageManager.Instance.GetInputfieldGameObject(_name).inputFieldRef.text;
	}
}
