/*
 * Saves and restores the vertical position of a scroll content across scene loads. The values are
 * kept on GameController so they outlive the scene. Awake applies the stored position by scene
 * name; CollectionMenu restores it only when the same collection is reopened. OnDisable writes the
 * current position back. When no-ads has been bought, the space held for the banner is removed at
 * start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScrollerPositionRememberer : MonoBehaviour
{
    RectTransform rt;
    string sceneName;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
        sceneName = SceneManager.GetActiveScene().name;

        switch (sceneName)
        {
            case "MainMenu":
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, GameController.Instance.cc.mainScrollPosition);
                break;
            case "CollectionMenu":
                if (GameController.Instance.cc.isCollectionMenuVisited)
                {
                    rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, GameController.Instance.cc.collectionScrollPosition);
                }
                break;
        }
    }

    void Start()
    {
        if (GameController.Instance.ads.isNoADSPurchased)
        {
            CutBannerSize();
        }
    }

    /// <summary>
    /// Removes the 160 units held at the bottom: from the layout group's bottom padding if there is
    /// one, otherwise from the rect's height.
    /// </summary>
    public void CutBannerSize()
    {
        if (rt.GetComponent<LayoutGroup>() == null)
        {
            rt.sizeDelta -= new Vector2(0, 160);
        }
        else
        {
            rt.GetComponent<LayoutGroup>().padding.bottom -= 160;
        }
    }

    /// <summary>
    /// Scenes other than these two are neither restored nor saved.
    /// </summary>
    void OnDisable()
    {
        switch (sceneName)
        {
            case "MainMenu":
                GameController.Instance.cc.mainScrollPosition = rt.anchoredPosition.y;
                break;
            case "CollectionMenu":
                GameController.Instance.cc.collectionScrollPosition = rt.anchoredPosition.y;
                break;
        }
    }
}
