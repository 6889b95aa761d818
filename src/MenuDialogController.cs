/*
 * Shows and hides the menu's modal dialogs for rating, purchase and quitting. Each Show call turns
 * on BlockPanel together with its canvas, and each Close turns both off. The rate-us buttons write
 * SHOW_RATEUS_DIALOG or the session flag on GameController's cc; together with the entrance count,
 * these decide whether Start opens the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuDialogController : MonoBehaviour
{
	public GameObject BlockPanel;

	public GameObject RateUsCanvas;
	public GameObject QuitCanvas;
	public GameObject PurchaseCanvas;

	void Start()
	{
		// Opens only on exactly the third entrance, while SHOW_RATEUS_DIALOG still has its default
		// 1, the main scroll position is above 1 and this session has not dismissed the dialog.
		if (PlayerPrefs.GetInt("ENTRANCE_COUNT", 0) == 3 && PlayerPrefs.GetInt("SHOW_RATEUS_DIALOG", 1) == 1 
			&& GameController.Instance.cc.mainScrollPosition > 1f && GameController.Instance.cc.showRateusThisSession)
		{
			ShowRateUsDialog();
		}
	}

	public void ShowRateUsDialog()
	{
		BlockPanel.SetActive(true);
		RateUsCanvas.SetActive(true);
	}

	public void CloseRateUsDialog()
	{
		RateUsCanvas.SetActive(false);
		BlockPanel.SetActive(false);
	}

	public void ShowPurchaseDialog()
	{
		BlockPanel.SetActive(true);
		PurchaseCanvas.SetActive(true);
	}

	public void ClosePurchaseDialog()
	{
		PurchaseCanvas.SetActive(false);
		BlockPanel.SetActive(false);
	}

	public void ShowQuitDialog()
	{
		BlockPanel.SetActive(true);
		QuitCanvas.SetActive(true);
	}

	public void CloseQuitDialog()
	{
		QuitCanvas.SetActive(false);
		BlockPanel.SetActive(false);
	}

	/// <summary>
	/// Hides the dialog for this session only, leaving SHOW_RATEUS_DIALOG unchanged.
	/// </summary>
	public void OnLaterButtonClick()
	{
		GameController.Instance.cc.showRateusThisSession = false;
		CloseRateUsDialog();
	}

	public void OnLaterPurchaseButtonClick()
	{
		ClosePurchaseDialog();
	}

	/// <summary>
	/// Closes only the first open dialog in the order rate-us, purchase, quit. With none open, back
	/// does nothing.
	/// </summary>
	public void OnBackClick()
	{
		if (RateUsCanvas.activeSelf)
		{
			GameController.Instance.cc.showRateusThisSession = false;
			CloseRateUsDialog();
		}else if (PurchaseCanvas.activeSelf)
		{
			ClosePurchaseDialog();
		}
		else if (QuitCanvas.activeSelf)
		{
			CloseQuitDialog();
		}
	}

	public void OnQuitButtonClick()
	{
		Application.Quit();
	}

	public void OnStayButtonClick()
	{
		CloseQuitDialog();
	}

	/// <summary>
	/// Setting 0 keeps Start from opening the dialog while the value stays 0.
	/// </summary>
	public void OnNeverButtonClick()
	{
		PlayerPrefs.SetInt("SHOW_RATEUS_DIALOG", 0);
		CloseRateUsDialog();
	}

	public void OnRateUsButtonClick()
	{
		PlayerPrefs.SetInt("SHOW_RATEUS_DIALOG", 0);
		CloseRateUsDialog();
		Application.OpenURL(GameController.Instance.path.rateUsURL);
	}
}
