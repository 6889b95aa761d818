/*
 * Slides a panel in to announce new collections. Its button has the loader instantiate each listed
 * ID, then slides the panel away and deactivates it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class NewCollectionsPanelScript : MonoBehaviour
{
	public CollectionsLoader loader;
	public bool wasShown;
	public List<int> newCollectionsIDs = new List<int>();

	private RectTransform rt;
	private float posY;

	void Awake()
	{
		rt = GetComponent<RectTransform>();
		// y = 262 is both the start position and where HidePanel returns; ShowPanel moves the
		// panel to -136.
		posY = 262f;
		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, posY);
	}

	public void ShowPanel()
	{
		wasShown = true;
		rt.DOAnchorPosY(-136f, 0.7f, false).SetEase(Ease.OutBack);
	}

	public void HidePanel()
	{
		// Deactivation waits until the 0.7 s tween completes.
		rt.DOAnchorPosY(posY, 0.7f, false).SetEase(Ease.InBack).OnComplete(DisactivateGO);
	}

	public void OnNewCollectionsButtonClick()
	{
		for (int i = 0; i < newCollectionsIDs.Count; i++)
		{
			loader.InstantiateNewCollection(newCollectionsIDs[i]);
		}
		HidePanel();
	}

	private void DisactivateGO()
	{
		this.gameObject.SetActive(false);
	}
}
