/*
 * Holds one featured slot's title, description and icon object, which RatingScreenController
 * fills.
 */
using UnityEngine;

public class RatingScreenFeaturedApp : MonoBehaviour {
	public TextMesh m_appTitle;
	public TextMesh m_appDescription;
	public GameObject m_image;
}
