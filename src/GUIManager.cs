/*
 * Keeps the instance that woke last as a static singleton, which stays null until Awake runs. It
 * shows or hides the loading and rewarded-video dialogs and asks the shared ads controller for a
 * rewarded video that unlocks the image named in unlockString.
 */
using UnityEngine;

public class GUIManager : MonoBehaviour
{
	protected static GUIManager _instance;

	public GameObject LoadingDialog;
	public GameObject RewardedVideoDialog;

	public string unlockString;

	public static GUIManager Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	public void SetLoadingDialogPanel(bool state)
	{
		LoadingDialog.SetActive(state);
	}

	public void SetRewardedVideoDialog(bool state)
	{
		RewardedVideoDialog.SetActive(state);
	}

	public void OnRewardedVideoButtonClick()
	{
		GameController.Instance.ads.ShowRewardedVideo(unlockString, UnlockType.Image);
	}
}
