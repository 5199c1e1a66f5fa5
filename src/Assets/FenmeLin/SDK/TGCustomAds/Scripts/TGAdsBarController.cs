/*
 * Fills a fixed row of button objects and their title TextMeshes with apps from the tagged
 * TGCustomAds object, and opens an app's link when a tapped button name is passed in. Start hides
 * every button and clears every title, then fills the slots if apps have already loaded.
 * TGCustomAds calls UpdateAds again once its list finishes loading, if the bar is visible.
 * m_titles needs at least as many entries as m_buttons, because both are indexed by the same slot
 * number.
 */
using UnityEngine;
using System.Collections;

public class TGAdsBarController : MonoBehaviour {
	
	public GameObject[] m_buttons;
	public TextMesh[] m_titles;
	public bool m_bVisible = true;
	
	/// <summary>
	/// Both lists hold one entry per button slot. m_allButtonImages holds 1 when the slot got an
	/// icon and 0 when it did not. m_appInfos holds the app shown in the slot and is seeded with
	/// empty TGApp objects, so a tap on an unfilled slot finds a null link and opens nothing.
	/// </summary>
	private ArrayList m_allButtonImages = new ArrayList();
	private ArrayList m_appInfos = new ArrayList();
	private TGCustomAds m_customAds;
	
	void Start () {
		GameObject customAdsHandler = GameObject.FindGameObjectWithTag("TGCustomAds");
		m_customAds = (customAdsHandler == null) ? null : customAdsHandler.GetComponent<TGCustomAds>();
		for(int i = 0 ; i < m_buttons.Length ; ++i) {
			m_buttons[i].SetActive(false);
			m_titles[i].text = string.Empty;
			m_allButtonImages.Add(0);
			TGApp app = new TGApp();
			m_appInfos.Add(app);
		}
		
		if(m_customAds != null && m_customAds.m_appsWithIcon.Count > 0) {
			UpdateAds();
		}
		else {
			// SetIconsVisible(false) clears m_bVisible, but the next line sets it back to true. A
			// later UpdateAds call from TGCustomAds therefore still fills the bar.
			SetIconsVisible(false);
		}
		m_bVisible = true;
	}
	
	public void SetIconsVisible(bool bVisible)
	{
		m_bVisible = bVisible;
		
		for(int i = 0 ; i < m_buttons.Length ; ++i) {
			m_buttons[i].SetActive(bVisible);
		}
		
		if(m_bVisible) {
			// Showing the bar again refills it from the current app list.
			UpdateAds();
		}
	}
	
	public void UpdateAds()
	{
		if(m_customAds == null) {
			return;
		}
		
		// Update the ads
		System.Collections.Generic.List<TGApp> appsWithIcon = m_customAds.m_appsWithIcon;
		if(appsWithIcon.Count > 0) {
			try {
				int counter = -1;
				// Fills min(apps, buttons) slots. For example, 12 apps and 9 buttons fill slots 0
				// to 8, while 4 apps fill slots 0 to 3 and leave the other slots as they were.
				int lastElemIndex = (appsWithIcon.Count > m_buttons.Length) ? m_buttons.Length : appsWithIcon.Count;
				
				for(int i = 0 ; i < appsWithIcon.Count ; ++i) {
					TGApp elem = appsWithIcon[i];				
					counter++;
					
					if(counter >= lastElemIndex) {
						break;
					}
					
					
					GameObject obj = m_buttons[counter];
					obj.SetActive(true);
					
					// Update the texture
					if(elem.m_imageTexture2D != null) {
						obj.GetComponent<Renderer>().material = new Material(obj.GetComponent<Renderer>().material);
						obj.GetComponent<Renderer>().material.mainTexture = elem.m_imageTexture2D;
						obj.GetComponent<ButtonState>().m_texture1 = elem.m_imageTexture2D;
						obj.GetComponent<ButtonState>().m_texture2 = elem.m_imageTexture2D;
						m_allButtonImages[counter] = 1;
					}
					else {
						obj.GetComponent<Renderer>().material.mainTexture = null;
						obj.GetComponent<ButtonState>().m_texture1 = null;
						obj.GetComponent<ButtonState>().m_texture2 = null;
						m_allButtonImages[counter] = 0;
					}
					
					// Update the title
					string titleText = elem.m_title;
					// A title longer than 13 characters is cut to its first 11 characters plus
					// "..". A 20-character title therefore becomes 13 characters long.
					if(titleText.Length > 13) {
						titleText = titleText.Remove(11, titleText.Length-11);
						titleText += "..";
					}
					m_titles[counter].text = titleText;
					
					// Update the app info
					m_appInfos[counter] = elem;
				}
			}
			catch (System.Exception e) {
				// An exception here, for example from a null title or a button missing its
				// ButtonState, stops the loop and leaves the remaining slots unchanged.
				Debug.Log("Exception Catch in TGAdsBarController::UpdateAds: " + e.Message);
			}
		}
	}
	
	/// <summary>
	/// Maps the names AppImage1 to AppImage9 onto slots 0 to 8. Any other name does nothing. A
	/// matched slot must be below m_buttons.Length, since m_appInfos has only that many entries.
	/// </summary>
	public void TappedOnButton(string hitName)
	{
		int index = -1;
		
		if(hitName == "AppImage1") {
			index = 0;
		}
		else if(hitName == "AppImage2") {
			index = 1;
		}
		else if(hitName == "AppImage3") {
			index = 2;
		}		
		else if(hitName == "AppImage4") {
			index = 3;
		}
		else if(hitName == "AppImage5") {
			index = 4;
		}
		else if(hitName == "AppImage6") {
			index = 5;
		}		
		else if(hitName == "AppImage7") {
			index = 6;
		}
		else if(hitName == "AppImage8") {
			index = 7;
		}
		else if(hitName == "AppImage9") {
			index = 8;
		}
		
		if(index >= 0) {
			TGApp app = (TGApp)m_appInfos[index];
			if(app.m_applink != null) {
				Utilities.OpenURL(app.m_applink);
			}
		}
	}
}
