/*
 * Consent panel that stores the player's answer under result_gdpr, 1 for yes and 0 for no, and
 * starts ads after either answer.
 */
using UnityEngine;

public class GDPR : MonoBehaviour
{
	public GameObject BackButton;

	private void OnEnable()
	{
		// The back button appears only once an answer is stored, so the panel can't be dismissed
		// before a choice is made.
		if(PlayerPrefs.HasKey("result_gdpr"))
		{
			BackButton.SetActive(true);
			GameController.Instance.ads.Init();
		}
		else
        {
			BackButton.SetActive(false);
        }
	}

	public void OnYesClicked()
    {
		PlayerPrefs.SetInt("result_gdpr", 1);

		GameController.Instance.ads.Init();
		gameObject.SetActive(false);
	}
	public void OnNoClicked()
    {
		PlayerPrefs.SetInt("result_gdpr", 0);
		GameController.Instance.ads.Init();
		gameObject.SetActive(false);
    }

	public void OnGDPRButtonClick()
    {
		gameObject.SetActive(true);
	}

	public void OnBackButtonClick()
    {
		gameObject.SetActive(false);
    }
}
