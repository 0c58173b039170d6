// Stand-in for the screen fade plug-in (ScreenFade): a renderer effect, so it draws nothing.
using UnityEngine;

public static class ScreenFade
{
	public static void Fade(Color color, float from, float to, float time) {}
}
