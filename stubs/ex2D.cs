// Stand-in for the ex2D sprite plug-in (exSprite, exSpriteAnimation, exSpriteFont): each keeps what
// it would show (scale and enabled flag, the animation playing or the frame set, the text).
using UnityEngine;

public class exSprite : MonoBehaviour
{
	public Vector2 scale = new Vector2(1, 1);
}

public class exSpriteAnimation : MonoBehaviour
{
	public string defaultAnimation = "Default";
	/// <summary>The animation playing, or null when stopped.</summary>
	public string playing;
	/// <summary>The still frame shown when no animation plays.</summary>
	public string frame = "default";

	public void Play(string name) { playing = name; }
	public void PlayDefault() { playing = defaultAnimation; }
	public void Stop() { playing = null; }
	public void SetDefaultSprite() { frame = "default"; }
	public void SetFrame(string name, int index) { frame = name + " " + index; }
}

public class exSpriteFont : MonoBehaviour
{
	public string text = "";
}
