// Stand-in for the advert and in-app purchase plug-in (AdManager): it serves no advert and sells
// nothing; BuyConsume only keeps the prompt it was asked to show.
public static class AdManager
{
	public static bool Esc;
	/// <summary>The prompt shown (title, message and buttons), or null.</summary>
	public static string prompt;

	public static void BuyConsume(string title, string message, string[] buttons)
	{
		prompt = title + ": " + message + " [" + string.Join("/", buttons) + "]";
	}
}
