/*
 * Maps the Escape key to a back action for each scene. It closes the topmost open dialog first and
 * leaves the scene only when none is open. Dialogs are detected with GameObject.Find, which finds
 * only active objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NativeBackController : MonoBehaviour
{
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			switch (SceneManager.GetActiveScene().name)
			{
				case "CollectionMenu":
					GameObject loadingDialog = GameObject.Find("LoadingDialog");
					if (loadingDialog)
					{
						GUIManager.Instance.SetLoadingDialogPanel(false);
					}
					else if (GameObject.Find("RewardedVideoDialog"))
					{
						GUIManager.Instance.SetRewardedVideoDialog(false);
					}
					else
					{
						// Loads MainMenu directly with SceneManager, then requests an interstitial
						// ad.
						SceneManager.LoadScene("MainMenu");
						GameController.Instance.ads.ShowInterstitial();
					}
					break;
				case "ColoringWorkflow":
					GameObject palettePanel = GameObject.Find("PalettesPanel");
					if (palettePanel)
					{
						palettePanel.SetActive(false);
					}
					else if (GameObject.Find("Frame"))
                    {
						GameObject.Find("ColoringTemplate").GetComponent<ShareController>().OnBackButtonClick();
					}
					else
					{
						ColorusController.Instance.LeaveThisScene();
					}
					break;
				case "MainMenu":
					if (GameObject.Find("RateUs"))
					{
						GameObject.Find("BotCanvas").GetComponent<MenuDialogController>().OnLaterButtonClick();
					}
					else if (GameObject.Find("Quit"))
						GameObject.Find("BotCanvas").GetComponent<MenuDialogController>().CloseQuitDialog();
					else if (GameObject.Find("ConsentCanvas") && PlayerPrefs.HasKey("result_gdpr"))
                    {
						// Reached only when an answer is stored, so the consent screen can't be
						// skipped before a choice is made.
						GameObject.Find("ConsentCanvas").SetActive(false);
                    }
					else
						GameObject.Find("BotCanvas").GetComponent<MenuDialogController>().ShowQuitDialog();
					break;
			}
		}
	}
}
