/*
 * Wraps the Appodeal SDK for interstitials, a bottom banner and rewarded videos, and turns a
 * finished rewarded video into an unlocked item. Start configures the SDK, reads the stored no-ads
 * flag and calls Init, which initializes only once a result_gdpr value or the isNotNeedtoShowGPDR
 * flag is stored; until then isInitialized stays false and Init may be called again.
 * ShowRewardedVideo stores the item key and unlock type, which onRewardedVideoFinished reads to
 * save the unlock, refresh the matching controller and log analytics. LastADSTime drives
 * interstitial throttling and is pushed forward by rewarded videos.
 */
using UnityEngine;

using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class AdvertismentScript : MonoBehaviour, IRewardedVideoAdListener {

	public bool isNoADSPurchased { get; private set; }

	private UnlockType curType; 

	private string unlockName = string.Empty;
	public float LastADSTime;

	private string appKey;
	private bool isInitialized;

	void Awake(){
		isNoADSPurchased = false;
		// Read in Awake so the key is ready when Start calls Init.
		appKey = GameController.Instance.path.appKey;
	}

	void Start(){
		Appodeal.disableLocationPermissionCheck();
		Appodeal.disableNetwork("ogury"); 
		Appodeal.setSmartBanners(true);
		Appodeal.setBannerAnimation(false);
		Appodeal.setBannerBackground(true);

		// Only a stored 1 counts as purchased, so a missing key leaves ads on.
		isNoADSPurchased = PlayerPrefs.GetInt("com.belmeto.coloring.adult.noads", 0) == 1;
		Debug.Log("?? " + isNoADSPurchased);
		Init();
	}

	public void Init(){
		if(!isInitialized) {
			// With neither key stored, nothing is initialized, no callbacks are set and no banner
			// is shown.
			if(PlayerPrefs.HasKey("result_gdpr")) {
				if(PlayerPrefs.GetInt("result_gdpr") == 1) {
					Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.BANNER | Appodeal.REWARDED_VIDEO, true); // gdpr true
					isInitialized = true;
					Debug.Log("appodealinit true");
				}
				else {
					Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.BANNER | Appodeal.REWARDED_VIDEO, false);
					isInitialized = true;
					Debug.Log("appodealinit false");
				}
			} else if(PlayerPrefs.GetInt("isNotNeedtoShowGPDR") == 1) {
					Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.BANNER | Appodeal.REWARDED_VIDEO, true);
					isInitialized = true;
					Debug.Log("appodealinit hasntkey");
			}

			if(isInitialized){
				// Callbacks and the banner are set up only after a successful initialize call.
				Appodeal.setRewardedVideoCallbacks(this);
				if(!isNoADSPurchased){
					Debug.Log("Init: " + isNoADSPurchased);
					Appodeal.show(Appodeal.BANNER_BOTTOM);
				}
			}
		}else{
			Debug.Log("appodealinit fe");
		}
	}

	public void ShowInterstitial(){
		if(isInterstitialLoaded()){
			// Allows at most one interstitial per 120 seconds of real time; with LastADSTime 100
			// the next may show at 220.
			if(Time.realtimeSinceStartup >= LastADSTime + 120 && !isNoADSPurchased){
				LastADSTime = Time.realtimeSinceStartup;
				Appodeal.show(Appodeal.INTERSTITIAL);
			}
		}
	}
	/// <summary>
	/// Skips the loaded check, the 120-second gap and the no-ads flag, but still resets the timer.
	/// </summary>
	public void ShowInterstitialImmediatly(){
		LastADSTime = Time.realtimeSinceStartup;
		Appodeal.show(Appodeal.INTERSTITIAL);
	}


	public bool isInterstitialLoaded(){
		return Appodeal.isLoaded(Appodeal.INTERSTITIAL);
	}

	public void SetAdvertisment(bool state){
		// state true means ads are enabled; the banner is hidden only when the SDK is initialized,
		// and the flag is not saved here.
		isNoADSPurchased = !state;
		if(isNoADSPurchased && isInitialized){
			Appodeal.hide(Appodeal.BANNER_BOTTOM);
		}
		Debug.Log("Setting: " + isNoADSPurchased);
	}

	public void ShowBanner(){
		if(!isNoADSPurchased){
			// Hiding first makes the call re-show an already visible banner.
			Appodeal.hide(Appodeal.BANNER_BOTTOM);
			Appodeal.show(Appodeal.BANNER_BOTTOM);
		}
	}

	public void ShowRewardedVideo(string _unlockName, UnlockType type){
		// A later call overwrites these, so the finished callback unlocks whatever was requested
		// last.
		unlockName = _unlockName;
		curType = type;
		Appodeal.show(Appodeal.REWARDED_VIDEO);
	}

	public bool isRewardedVideoLoaded(){
		return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
	}

	public bool IsBannerLoaded(){
		return Appodeal.isLoaded(Appodeal.BANNER_BOTTOM);
	}

	public void onRewardedVideoLoaded(bool precache){
	}
	public void onRewardedVideoFailedToLoad(){
	}
	public void onRewardedVideoShown(){
	}
	public void onRewardedVideoExpired(){
	}
	public void onRewardedVideoFinished(double amount, string name){
		PlayerPrefs.SetInt( unlockName, 1 );
		// Delays the next throttled interstitial by 40 seconds; LastADSTime 50 becomes 90, moving
		// the earliest show from 170 to 210.
		LastADSTime += 40f;
		switch (curType) {
		case UnlockType.Palette:
			ColorsPalleteController.Instance.RefreshLockedItems();
			break;
		case UnlockType.Texture:
			BackTexturesController.Instance.RefreshLockedItems();
			break;
		case UnlockType.Image:
			// The image id is the text after the first underscore, so "image_42" yields 42;
			// int.Parse throws if that part is not a number.
			int imageID = int.Parse(unlockName.Split ('_')[1]);
			GUIManager.Instance.SetRewardedVideoDialog(false);
			ImagesContentManager.Instance.UnlockImage( imageID );
			break;


		}

		GameController.Instance.analytics.LogUnlockedContent(curType, unlockName);
	}
	public void onRewardedVideoClosed(bool finished){
	}



	
}
