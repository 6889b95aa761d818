/*
 * Marks background texture toggles as unlocked when their saved "TextureToggle"+index flag is 1 or
 * the no-ads purchase is set. An unlocked toggle is drawn at full alpha and its unlock button is
 * hidden. ShowRewardedVideo either unlocks at once or asks the ads object for a rewarded video
 * under the same key.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackTexturesController : MonoBehaviour {

	protected static BackTexturesController _instance;

	/// <summary>
	/// TextureToggles and UnlockButtons are paired by index, so UnlockButtons needs at least as
	/// many entries as TextureToggles.
	/// </summary>
	public CanvasGroup[] TextureToggles;
	public Button[] UnlockButtons;

	public static BackTexturesController Instance
	{
		get
		{  
			return _instance;  
		}
	}

	void Awake()
	{
		_instance = this;
		RefreshLockedItems ();

	}


	public void RefreshLockedItems()
	{
		for (int i = 0; i < TextureToggles.Length; i++) {

			if (PlayerPrefs.GetInt("TextureToggle"+i , 0) == 1 || GameController.Instance.ads.isNoADSPurchased) {

				UnlockToggle (i);
			} 
		}
	}

	void UnlockToggle(int toggleID)
	{
		TextureToggles [toggleID].alpha = 1;
		UnlockButtons [toggleID].gameObject.SetActive (false);
	}

	/// <summary>
	/// If no rewarded video is loaded and the item is still locked, the click does nothing.
	/// </summary>
	public void ShowRewardedVideo(int toggleID){
		if (PlayerPrefs.GetInt ("TextureToggle"+toggleID, 0) == 1 || GameController.Instance.ads.isNoADSPurchased) {
			
			UnlockToggle (toggleID);
		} else if (GameController.Instance.ads.isRewardedVideoLoaded ()) {
			GameController.Instance.ads.ShowRewardedVideo ("TextureToggle" + toggleID, UnlockType.Texture);
		}

	}

}
