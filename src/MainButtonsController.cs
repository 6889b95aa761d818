/*
 * Button handlers that switch scenes through MyLoadingSceneManager, open the privacy policy page,
 * start the no-ads purchase and close the loading dialog.
 */
using UnityEngine;

public class MainButtonsController : MonoBehaviour
{
	public void SetMainMenuScene()
	{
		MyLoadingSceneManager.LoadScene("MainMenu");
	}

	public void SetCollectionMenuScene()
	{
		MyLoadingSceneManager.LoadScene("CollectionMenu");
	}

	public void SetColoringWorkflowScene()
	{
		MyLoadingSceneManager.LoadScene("ColoringWorkflow");
	}

	public void OnContinueButtonClick()
    {
		// isContinue is set before the scene load so the coloring scene sees the chosen mode; both
		// this button and the new-work button then request an interstitial ad.
		GameController.Instance.cc.isContinue = true;
		SetColoringWorkflowScene();
		GameController.Instance.ads.ShowInterstitial();
	}

	public void OnNewWorkButtonClick()
    {
		GameController.Instance.cc.isContinue = false;
		SetColoringWorkflowScene();
		GameController.Instance.ads.ShowInterstitial();
	}

	public void BackFromLoadingDialog()
    {
		GUIManager.Instance.SetLoadingDialogPanel(false);
	}

	public void OnPrivacyPolicyButtonClick()
    {
		Application.OpenURL("https://norronor.example/privacy/com.belmeto.coloring.adult.html");
	}
	
	public void OnNoADSButtonClick()
    {
		GameController.Instance.purchaser.BuyNonConsumable();
	}
}
