/*
 * Persistent singleton that shows a clickable custom banner whenever no ad banner is available.
 * One timer checks every updateTime seconds whether the ad banner is loaded or ads are switched
 * off, and toggles the custom button to match. A second timer rotates through the banners every
 * changeBannerTime seconds while the custom one should be shown. Clicking opens the URL of the
 * current banner.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomBannersController : MonoBehaviour
{
    private static CustomBannersController _instance;

	public UnityEngine.UI.Image buttonImage;
	public Banner[] banners;

	public float changeBannerTime = 45f;
	public float updateTime = 10f;

	private GameObject buttonGO;
	private string url;
	private float currentUTime;
	private float currentCBTime;
	private int currentBanner;
	private bool shouldShowBanner = true;

    private void Awake()
    {
		if (_instance == null)
		{
			_instance = this;
			currentCBTime = Time.time;
			currentUTime = Time.time;
			buttonGO = buttonImage.gameObject;
			DontDestroyOnLoad(gameObject);
		}
		else if (_instance != this)
		{
			Destroy(gameObject);
		}
    }

    // Start is called before the first frame update
    void Start()
    {
		if (!GameController.Instance.ads.isNoADSPurchased)
		{
			currentBanner = Random.Range(0, banners.Length);
			SetBanner(currentBanner);
		}
		else
			buttonGO.SetActive(false);
	}

    // Update is called once per frame
    void Update()
    {
		currentUTime += Time.deltaTime;
		currentCBTime += Time.deltaTime;
		if(currentUTime >= updateTime)
		{
			// Subtracting instead of resetting keeps the period steady: with 10.3 seconds elapsed,
			// 0.3 carries over toward the next check.
			currentUTime -= updateTime;
			// When an ad banner is ready or ads are switched off, the custom button is hidden; the
			// ad banner is shown only if the button was visible at that moment.
			if (GameController.Instance.ads.IsBannerLoaded() || GameController.Instance.ads.isNoADSPurchased)
			{
				shouldShowBanner = false;
				if (buttonGO.activeSelf)
				{
					buttonGO.SetActive(false);
					if (GameController.Instance.ads.IsBannerLoaded())
						GameController.Instance.ads.ShowBanner();
				}
			}
			else
			{
				shouldShowBanner = true;
				if(!buttonGO.activeSelf)
					buttonGO.SetActive(true);
			}
		}
		if(currentCBTime >= changeBannerTime)
		{
			currentCBTime -= changeBannerTime;
			if(shouldShowBanner && banners.Length > 1)
			{
				// Wraps around: with 3 banners, index 2 goes back to 0.
				currentBanner = (currentBanner + 1) % banners.Length;
				SetBanner(currentBanner);
			}
		}
    }

	private void SetBanner(int bannerID)
    {
		buttonImage.sprite = banners[bannerID].bannerSprite;
		url = banners[bannerID].bannerURL;
    }

	public void OnBannerClick()
    {
		Application.OpenURL(url);
    }
}
