using UnityEngine;

// Shows one app's full-screen image with a close button over everything
public class TGFullScreenAdsController : MonoBehaviour {
	public GameObject m_image;
	public GameObject m_closeButton;
	public bool m_bAdsDisplaying = false;
	
	private TGApp m_app;
	
	public void Show (TGApp app) {
		m_app = app;
		m_image.GetComponent<Renderer>().material.mainTexture = app.m_fullScreenImageTexture2D;
		m_image.SetActive(true);
		m_closeButton.SetActive(true);
		m_bAdsDisplaying = true;
	}
	
	void Update () {
		if(!m_bAdsDisplaying) {
			return;
		}
		
		if(Input.GetKeyDown(KeyCode.Escape)) {
			Close();
		}
		else if(Input.GetMouseButtonDown(0)) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, 1000.0f)) {
				if(hit.transform == m_closeButton.transform) {
					Close();
				}
				else if(hit.transform == m_image.transform) {
					Utilities.OpenURL(m_app.m_applink);
					Close();
				}
			}
		}
	}
	
	void Close () {
		m_image.SetActive(false);
		m_closeButton.SetActive(false);
		m_bAdsDisplaying = false;
		// Tell the scene a little later, so that the same key or tap does not reach it too
		Invoke("TellClosed", 0.1f);
	}
	
	void TellClosed () {
		GetComponent<TGCustomAds>().OnFullScreenAdsClosed();
	}
}
