/*
 * Sizes this RectTransform to sit below a 140 px top panel at the screen's aspect.
 */
using UnityEngine;

public class TopOffset : MonoBehaviour
{
	private float topPanelHeightPx = 140f;

	void Awake()
	{
		// Example: aspect 0.5 gives 2160 and cvHeight 2040, so the panel height is about 148 and
		// the rect height about 2012.
		float cvHeight = (1080f/Camera.main.aspect + 1920f)/2f; //1080h and 1920h - rect size
		float topPanelHeight = topPanelHeightPx * 1080f / Camera.main.aspect / cvHeight;

		GetComponent<RectTransform>().anchoredPosition = new Vector2 (0f, -topPanelHeight/2f);
		GetComponent<RectTransform>().sizeDelta = new Vector2 (1080f, 1080f/Camera.main.aspect - topPanelHeight);
	}
}
