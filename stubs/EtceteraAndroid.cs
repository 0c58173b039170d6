// Stand-in for the Etcetera Android plug-in (EtceteraAndroid, EtceteraAndroidManager): the native
// alert and web view are kept for the host to show; the host answers the alert with AlertButtonClicked.
using System;

public static class EtceteraAndroid
{
	/// <summary>The alert shown (title, message and buttons), or null.</summary>
	public static string alert;
	public static string webViewUrl;

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		alert = title + ": " + message + " [" + positiveButton + "/" + negativeButton + "]";
	}

	public static void showWebView(string url) { webViewUrl = url; }
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	public static void AlertButtonClicked(string label)
	{
		EtceteraAndroid.alert = null;
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(label);
	}
}
