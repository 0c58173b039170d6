// Stand-in for Unity's UI and event types (UnityEngine.UI, UnityEngine.Events): the controls keep
// their values and raise their events as Unity's do; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
	}

	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	/// <summary>Toggles of one group: switching one on switches the others off first.</summary>
	public class ToggleGroup : MonoBehaviour
	{
		internal List<Toggle> toggles = new List<Toggle>();
	}

	public class Toggle : Selectable
	{
		bool on;
		ToggleGroup toggleGroup;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public ToggleGroup group {
			get { return toggleGroup; }
			set { toggleGroup = value; value.toggles.Add(this); }
		}

		/// <summary>Setting a new value raises onValueChanged.</summary>
		public bool isOn {
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				if (value && group) {
					foreach (Toggle other in group.toggles)
						if (other != this) other.isOn = false;
				}
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		public float value;
	}

	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Image : MonoBehaviour {}

	public class InputField : Selectable
	{
		public string text = "";
		public UnityEvent<string> onEndEdit = new UnityEvent<string>();
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}

		public List<OptionData> options = new List<OptionData>();
		/// <summary>
		/// Setting value here is not clamped and raises no event, unlike Unity's Dropdown, which
		/// clamps it and raises onValueChanged.
		/// </summary>
		public int value;
	}
}
