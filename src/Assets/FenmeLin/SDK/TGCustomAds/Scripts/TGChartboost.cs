/*
 * Drives Chartboost interstitials at the single location "Default". Start initializes the SDK with
 * the static ID and signature. TGCustomAds later calls Initialize, which starts caching and
 * subscribes to the close and cache events. Before that call, the pause, destroy, readiness and
 * show methods do nothing. A closed interstitial is cached again at once, and each completed cache
 * notifies the TGCustomAds component on the same object.
 */
using UnityEngine;

public class TGChartboost : MonoBehaviour {
	public static string m_APP_ID = "your chartboost app ID";			// ENTER CHARTBOOST APP ID
	public static string m_APP_SIGNATURE = "your chartboost app signature";	// ENTER CHARTBOOST APP SIGNATURE
	
	private bool m_bInitialized = false;
	private string m_adsLocation = "Default";
	
	// Use this for initialization
	void Start () {
		Chartboost.CBBinding.init(m_APP_ID, m_APP_SIGNATURE);
	}
	
	public void Initialize()
	{
		Debug.Log("TGChartboost::Initialize: ");
		m_bInitialized = true;
		
		Chartboost.CBBinding.cacheInterstitial(m_adsLocation);
		// Each Initialize call adds these handlers again, so repeated calls would deliver each
		// event more than once.
		Chartboost.CBManager.didCloseInterstitialEvent += didCloseInterstitialEvent;
		Chartboost.CBManager.didCacheInterstitialEvent += didCacheInterstitialEvent;
	}
	
	void OnApplicationPause(bool paused)
	{
		if(m_bInitialized) {
			Chartboost.CBBinding.pause(paused);
		}
	}
	
	void OnDisable()
	{
		if(m_bInitialized) {
			Chartboost.CBBinding.destroy();
		}
	}
	
	public bool IsAdsReady()
	{
		if(m_bInitialized) {
			return Chartboost.CBBinding.hasCachedInterstitial(m_adsLocation);
		}
		return false;
	}
	
	public void ShowInterstitial()
	{
		if(m_bInitialized) {
			// Check to make sure we have an interstitial cached and ready to be displayed
			if(Chartboost.CBBinding.hasCachedInterstitial(m_adsLocation)) {
				Chartboost.CBBinding.showInterstitial(m_adsLocation);
			}
		}
	}

	private void didCloseInterstitialEvent(string location)
	{
		Debug.Log("TGChartboost::didCloseInterstitialEvent: " + location);
		Chartboost.CBBinding.cacheInterstitial(location);
	}

	private void didCacheInterstitialEvent(string location)
	{
		Debug.Log("TGChartboost::didCacheInterstitialEvent: " + location);
		// Needs a TGCustomAds component on this same GameObject.
		GetComponent<TGCustomAds>().OnInterstitialLoaded();
	}
}
