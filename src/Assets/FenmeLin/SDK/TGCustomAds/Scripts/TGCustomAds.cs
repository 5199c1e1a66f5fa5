/*
 * Defines TGApp, one entry of the apps list, and the persistent loader. LoadApps fetches the list
 * and downloads each app's icon in turn. It keeps, in list order, only the apps whose icon loaded,
 * and takes the first app with a loadable full-screen image as the house ad. When loading ends, it
 * refreshes a visible ads bar, initializes the Chartboost component and tells the delegate an ad
 * is ready. ShowInterstitial uses the house ad if there is one and Chartboost otherwise, and
 * reports each event to the delegate by SendMessage.
 */
using UnityEngine;

public class TGApp
{
	public string m_pid;
	public string m_title;
	public string m_description;
	public string m_imageLink;
	public string m_applink;
	public string m_packagename;
	public Texture2D m_imageTexture2D;
	
	public string m_FullScreenAdImageLink;
	public Texture2D m_fullScreenImageTexture2D;
	
	public int m_pidNumber = -1;
}

// Loads the maker's apps list and their icons, and shows the full-screen ad; one object lives across all scenes
public class TGCustomAds : MonoBehaviour {
	public string m_appsListURL = "your apps list URL";	// ENTER THE URL OF YOUR APPS LIST
	public TGFullScreenAdsController m_fullScreenAdsController;
	/// <summary>
	/// Other scripts read this list directly. It grows by one app after each icon download, so they
	/// can see a partial list while loading is still running.
	/// </summary>
	public System.Collections.Generic.List<TGApp> m_appsWithIcon = new System.Collections.Generic.List<TGApp>();
	
	private GameObject m_delegate;
	private TGApp m_fullScreenApp;
	
	void Awake () {
		DontDestroyOnLoad(gameObject);
	}
	
	void Start () {
		StartCoroutine(LoadApps());
	}
	
	// One app a line: pid|title|description|imageLink|applink|packagename|fullScreenAdImageLink, links relative to the list
	System.Collections.IEnumerator LoadApps () {
		WWW list = new WWW(m_appsListURL);
		yield return list;
		
		if(list.error == null) {
			foreach(string line in list.text.Split('\n')) {
				string[] fields = line.Trim().Split('|');
				// Blank lines, including the one after a trailing newline, and lines with fewer
				// than seven fields are skipped. Any fields after the seventh are ignored.
				if(fields.Length < 7) {
					continue;
				}
				TGApp app = new TGApp();
				app.m_pid = fields[0];
				app.m_title = fields[1];
				app.m_description = fields[2];
				app.m_imageLink = fields[3];
				app.m_applink = fields[4];
				app.m_packagename = fields[5];
				app.m_FullScreenAdImageLink = fields[6];
				
				WWW icon = new WWW(LinkFromList(app.m_imageLink));
				// Downloads run one after another: the next line is not read until this icon
				// finishes.
				yield return icon;
				if(icon.error != null) {
					Debug.Log("TGCustomAds: no icon for " + app.m_title + ": " + icon.error);
					continue;
				}
				app.m_imageTexture2D = icon.texture;
				m_appsWithIcon.Add(app);
				
				// Only the first app with a non-empty link whose image loads becomes the house ad.
				// If that image fails, the next candidate is tried.
				if(m_fullScreenApp == null && app.m_FullScreenAdImageLink.Length > 0) {
					WWW image = new WWW(LinkFromList(app.m_FullScreenAdImageLink));
					yield return image;
					if(image.error == null) {
						app.m_fullScreenImageTexture2D = image.texture;
						m_fullScreenApp = app;
					}
				}
			}
		}
		else {
			Debug.Log("TGCustomAds: the apps list did not load: " + list.error);
		}
		
		TGAdsBarController adsBar = (TGAdsBarController)FindObjectOfType(typeof(TGAdsBarController));
		if(adsBar != null && adsBar.m_bVisible) {
			adsBar.UpdateAds();
		}
		// Runs even when the list failed to load, so Chartboost still starts caching. This needs a
		// TGChartboost component on the same object.
		GetComponent<TGChartboost>().Initialize();
		if(m_fullScreenApp != null) {
			OnInterstitialLoaded();
		}
	}
	
	string LinkFromList (string link) {
		// Resolves a relative link against the list URL: a list at .../ads/list.txt with the link
		// icons/a.png gives .../ads/icons/a.png. An absolute link is kept as it is.
		return new System.Uri(new System.Uri(m_appsListURL), link).AbsoluteUri;
	}
	
	public void SetDelegate (GameObject delegateObject) {
		m_delegate = delegateObject;
	}
	
	public void OnInterstitialLoaded () {
		if(m_delegate != null) {
			m_delegate.SendMessage("OnCustomFullScreenAdsAvailableFromTGCustomAds");
		}
	}
	
	public void ShowInterstitial () {
		if(m_fullScreenApp != null) {
			m_fullScreenAdsController.Show(m_fullScreenApp);
			if(m_delegate != null) {
				m_delegate.SendMessage("OnCustomCustomFullScreenAdsStartedFromTGCustomAds");
			}
		}
		else {
			GetComponent<TGChartboost>().ShowInterstitial();
			// Sends the closed message right after asking Chartboost to show its ad, without
			// waiting for Chartboost's own close event.
			OnFullScreenAdsClosed();
		}
	}
	
	public void OnFullScreenAdsClosed () {
		if(m_delegate != null) {
			m_delegate.SendMessage("OnCustomCustomFullScreenAdsClosedFromTGCustomAds");
		}
	}
}
