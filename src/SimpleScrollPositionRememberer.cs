/*
 * Remembers a scroll list's vertical position in PlayerPrefs, keyed by the GameObject's name.
 */
using UnityEngine;
using UnityEngine.UI;


public class SimpleScrollPositionRememberer : MonoBehaviour 
{
	private RectTransform rt;

	private void Awake ()
	{
		rt = GetComponent<RectTransform>();
		// Bottom padding is reduced by 160 when ads have been removed.
		if(GameController.Instance.ads.isNoADSPurchased)
			rt.GetComponent<VerticalLayoutGroup>().padding.bottom -= 160;
	}

	private void OnEnable()
	{
		// Awake runs before the first OnEnable, so rt is already set here. A name with no saved
		// value starts at 0.
		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, PlayerPrefs.GetInt(transform.name, 0));
	}

	private void OnDisable()
	{
		// The position is stored as a whole number, so fractions of a unit are dropped.
		PlayerPrefs.SetInt(transform.name, (int)rt.anchoredPosition.y);
	}
}
