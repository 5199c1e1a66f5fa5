using UnityEngine;

public static class Utilities
{
	public static string m_RATING_URL = "your game's store page URL";		// ENTER THE STORE PAGE OF THIS GAME
	public static string m_MORE_APPS_URL = "your list of apps URL";		// ENTER THE STORE PAGE OF YOUR APPS
	
	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}
	
	public static void GotoRating()
	{
		OpenURL(m_RATING_URL);
	}
	
	public static void ShowMoreApps()
	{
		OpenURL(m_MORE_APPS_URL);
	}
	
	public static void EndSessionLog()
	{
		Debug.Log("Session ended at " + System.DateTime.Now + " after " + Time.time + " s");
	}
}
