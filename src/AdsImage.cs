/*
 * Reports a click on an ads tile to the analytics held by the shared GameController.
 */
using UnityEngine;

public class AdsImage : MonoBehaviour
{
	public void OnAdsClick()
	{
		GameController.Instance.analytics.LogAdsClick();
	}
}
