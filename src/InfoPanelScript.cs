/*
 * A notification bar that rests off-screen at y = 262 and slides to y = -136 with DOTween before
 * sliding back. At start it shows for 7 seconds once, if there is no internet and GameController
 * still allows the notice; it then clears that flag. Otherwise the bar is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class InfoPanelScript : MonoBehaviour {

    RectTransform rt;
    private float posY;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
        posY = 262f;
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, posY);
    }

    void Start()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable && GameController.Instance.shouldShowInfo)
        {
            ShowBar(7f);
            GameController.Instance.shouldShowInfo = false;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void ShowBar(float time)
    {
        // Running tweens are killed so a new call restarts cleanly. Both tweens are queued at
        // once, with the hide delayed longer: 0.5 + 7 = 7.5 seconds for the start-up bar.
        rt.DOKill();
        rt.DOAnchorPosY(-136f, 0.7f).SetDelay(0.5f).SetEase(Ease.OutBack);
        rt.DOAnchorPosY(posY, 0.7f).SetDelay(0.5f + time).SetEase(Ease.InBack);
    }

    IEnumerator HideCo()
    {
        yield return new WaitForSeconds(10f);
        HideBar();
    }

    public void HideBar()
    {
        rt.DOKill();
        rt.DOAnchorPosY(posY, 0.75f).SetEase(Ease.InBack);
    }
}
