/*
 * Moves this panel down 165 units at Awake when the no-ads purchase is set.
 */
using UnityEngine;

public class BottomPanelsPlacementController : MonoBehaviour {

	void Awake(){
		if (GameController.Instance.ads.isNoADSPurchased)
			GetComponent<RectTransform> ().anchoredPosition -= new Vector2 (0, 165);
	}
}
