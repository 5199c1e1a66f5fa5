/*
 * Shows one app icon at a time on this object's renderer and swaps to the next app from the tagged
 * TGCustomAds object every m_interval seconds. A click on the ticker opens the link of the app
 * shown. The renderer stays hidden until a swap finds at least one loaded app.
 */
using UnityEngine;

public class TGAdTicker : MonoBehaviour {
	public float m_interval = 2.0f;
	
	private int m_index = -1;
	private TGApp m_currentApp = null;
	private TGCustomAds m_customAds;
	
	private bool m_bUpdated = false;
	/// <summary>
	/// Starts at zero so the first Update drives it below zero and shows an icon on the first
	/// frame, if any apps have loaded by then.
	/// </summary>
	private float m_timeToChange = 0.0f;
	
	// Use this for initialization
	void Start () {
		GameObject customAdsHandler = GameObject.FindGameObjectWithTag("TGCustomAds");
		m_customAds = (customAdsHandler == null) ? null : customAdsHandler.GetComponent<TGCustomAds>();
		GetComponent<Renderer>().enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		m_timeToChange -= Time.deltaTime;
		if(m_timeToChange < 0.0f) {
			m_timeToChange = m_interval;
			
			if(m_customAds != null) {
				if(m_customAds.m_appsWithIcon.Count > 0) {
					GetComponent<Renderer>().enabled = true;
					m_bUpdated = true;
					
					m_index++;
					// Wraps back to the first app, so with 3 apps the index runs 0, 1, 2, 0. This
					// also resets the index if the list is shorter than the last index used.
					if(m_index > m_customAds.m_appsWithIcon.Count-1) {
						m_index = 0;
					}
					m_currentApp = m_customAds.m_appsWithIcon[m_index];
					GetComponent<Renderer>().material.mainTexture = m_currentApp.m_imageTexture2D;					
				}
			}
		}
		
		if(m_bUpdated) {
			// Handle touch
			if(Input.GetMouseButtonDown(0)) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit, 1000.0f)) {
					// The click matches any object tagged TGAdTicker, not only this one, and opens
					// the app this ticker currently shows.
					if(hit.transform.tag == "TGAdTicker") {
						if(m_currentApp != null) {
							if(m_currentApp.m_applink != null) {
								Utilities.OpenURL(m_currentApp.m_applink);							
							}
						}
					}
				}
			}
		}
	}
}
