using UnityEngine;
using System;

/// <summary>
/// A menu button of the game. A click on its collider runs every handler added with
/// AddClickEvent, each given this button, so one handler can tell buttons apart by name.
/// </summary>
[Serializable]
public class Button : MonoBehaviour
{
	private Action<Button> clickEvent;

	public virtual void AddClickEvent(Action<Button> handler)
	{
		clickEvent += handler;
	}

	public virtual void OnMouseUp()
	{
		if (clickEvent != null)
			clickEvent(this);
	}
}
