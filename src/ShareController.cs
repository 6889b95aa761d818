/*
 * Runs the share screen and exports the finished picture. Awake sizes the frame, camera targets
 * and output texture from the image width. The share button zooms the main camera onto the frame,
 * and the back button restores the work view. The OK button starts a coroutine that renders a
 * second camera into an offscreen texture, writes it as a PNG and hands the file to an Android
 * send intent. The isProcessing flag keeps a second export from starting while one is running.
 */
using System.Collections;
using System.IO;
using DG.Tweening;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

public class ShareController : MonoBehaviour
{
	/// <summary>
	/// Orthographic size the main camera zooms to on share; Awake overwrites this initial value.
	/// </summary>
	private float mainCameraMaxOrtho = 15f;
	private float frameSizeX = 15.88f;
	private float frameSizeY = 17.92f;
	private float frameDifY = 0.916f;
	
	public GameObject FrameGO;
	public Camera mainCamera;
	public Camera virtualCamera;
	public GameObject SharePanel;
	public GameObject WorkPanel;
	public RectTransform TopText;
	public GameObject ShareOK;
	public BackTexture[] textures;
	public TextureBackground textureBack;
	
	/// <summary>
	/// All the offsets and sizes below are computed once in Awake from the image width, so a later
	/// change to imageSize is not picked up.
	/// </summary>
	private float mainCameraOffsetY;
	private float virtualCameraOffsetY;
	private float virtualCameraOrthoSize;
	private float initOrthoSize;
	private bool isProcessing;
	private Texture2D shareTex;
	private string destination;
	private string shareText = string.Empty;
	private string subject = string.Empty;

	private void Awake()
	{
		// An image 1500 units wide gives ratio 1. The frame is then at scale 1, the main camera
		// offset is 0.35 + 1.7 = 2.05, and the virtual camera half-height is 17.92 / 2 = 8.96.
		float ratio = GameController.Instance.cc.imageSize.x / 1500f;
		
		FrameGO.transform.localScale = Vector2.one * ratio;
		mainCameraOffsetY = (0.35f + 1.7f*ratio) * ratio;
		virtualCameraOffsetY = frameDifY * ratio;
		virtualCameraOrthoSize = (frameSizeY * ratio) / 2;
		initOrthoSize = mainCamera.orthographicSize;
		// The output keeps the frame's width-to-height proportion at the image's height. For
		// example, a height of 1792 gives a width of 1792 * 15.88 / 17.92 = 1588.
		shareTex = new Texture2D((int)(GameController.Instance.cc.imageSize.y * frameSizeX / frameSizeY), (int)GameController.Instance.cc.imageSize.y, TextureFormat.RGB24, false);
		destination = Path.Combine (Application.persistentDataPath, "ShareImage.png");
		shareText = SunCubeStudio.Localization.LocalizationService.Instance.GetTextByKey("sharing_text") + GameController.Instance.path.shareText;
		
		// Height in pixels left between the top and bottom panels on a 1920-pixel-tall layout,
		// compared below with the screen's width at that height.
		var shareH = 1920f - GetComponent<TouchController>().botPanelHeightPx - GetComponent<TouchController>().topPanelHeightPx;
		var maxWidth = 1920f * mainCamera.aspect;
		// This base size is meant to show 1.2 times the frame width across the screen.
		mainCameraMaxOrtho = frameSizeX * ratio * 1.2f / mainCamera.aspect / 2;
		// When the free area is more than 10% wider than the frame's proportion, the size is
		// scaled by frameSizeY/frameSizeX, switching the fit from the frame's width to its height.
		if(maxWidth / shareH > 1.10f * frameSizeX / frameSizeY)
			mainCameraMaxOrtho *= frameSizeY / frameSizeX;
	}

	public void OnShareButtonClick()
	{
		FrameGO.SetActive(true);
		mainCamera.transform.DOLocalMoveY(-mainCameraOffsetY, 0.75f);
		mainCamera.transform.DOLocalMoveX(0f, 0.75f);
		mainCamera.DOOrthoSize(mainCameraMaxOrtho, 0.75f);
		SharePanel.SetActive(true);
		WorkPanel.SetActive(false);

		// The OK button is only revealed when the title's slide-in finishes, about 1.05 s after
		// the click, so a share cannot start mid-zoom.
		TopText.DOAnchorPosX(-154f, 0.45f).SetDelay(0.6f).SetEase(Ease.OutBack).OnComplete(UnlockShareOK);

		// A negative backgroundLayer means there is no background layer, so the textured backdrop
		// is skipped. Its color has to be set before activation because TextureBackground reads
		// newColor in OnEnable.
		if(GetComponent<ColorusController>().backgroundLayer >= 0)
		{
			SetTexture(-1);
			textureBack.newColor = GetComponent<ColorsModifier>().meshColors[GetComponent<ColorusController>().backgroundLayer];
			textureBack.gameObject.SetActive(true);
		}
	}
	
	public void OnBackButtonClick()
	{
		// Running share tweens are killed first so they cannot keep moving the camera or title
		// against the return tweens.
		DOTween.Kill(mainCamera.transform);
		mainCamera.transform.DOLocalMoveX(0f, 0.5f).SetEase(Ease.OutBack);
		mainCamera.transform.DOLocalMoveY(0f, 0.5f).SetEase(Ease.OutBack);
		DOTween.Kill(mainCamera);
		DOTween.Kill(TopText);
		mainCamera.DOOrthoSize(initOrthoSize, 0.5f).SetEase(Ease.OutBack);
		WorkPanel.SetActive(true);
		SharePanel.SetActive(false);
		FrameGO.SetActive(false);
		// OK is hidden again so the next share waits for the title animation once more.
		ShareOK.SetActive(false);
		textureBack.gameObject.SetActive(false);

		// Puts the title back at its start position so the next share slide-in begins from the
		// same place.
		TopText.anchoredPosition = new Vector2(-35f, -11f);
	}
	
	/// <summary>
	/// A value of -1 means "reuse the stored choice". Any other ID is saved, so the selection
	/// survives restarts and is reported to analytics.
	/// </summary>
	public void SetTexture(int textureID = -1)
	{
		if(textureID == -1)
			textureID = PlayerPrefs.GetInt ("CURRENT_TEXTURE");
		else
			PlayerPrefs.SetInt ("CURRENT_TEXTURE", textureID);

		// The choice is stored even when there is no background layer; it is only applied to the
		// backdrop when one exists.
		if(ColorusController.Instance.backgroundLayer >= 0) 
			textureBack.SetTexture(textures [textureID]);
	}

	public void RemoveTexture()
	{
	}
	
	public void OnShareOKButtonClick()
	{
		// StartCoroutine runs ShareScreenshot up to its first yield, and that part sets
		// isProcessing, so repeated taps return here until the export ends.
		if(isProcessing)
			return;

		ColorusController.Instance.wasShared = true;
		
		StartCoroutine(ShareScreenshot());

		// Logs the collection, image and texture IDs held in PlayerPrefs at the moment of the tap.
		GameController.Instance.analytics.LogShare(PlayerPrefs.GetInt("CURRENT_COLLECTION"), PlayerPrefs.GetInt("CURRENT_IMAGE"), PlayerPrefs.GetInt("CURRENT_TEXTURE"));
	}
	
	private void UnlockShareOK()
	{
		ShareOK.SetActive(true);
	}
	
	private IEnumerator ShareScreenshot()
	{
		isProcessing = true;
		
		// wait for graphics to render
		yield return new WaitForEndOfFrame();
		
		// The render target is square, with the output's height on both sides. The narrower output
		// is cut from its middle below.
		RenderTexture rt = new RenderTexture(shareTex.height, shareTex.height, 0);
		rt.antiAliasing = 4;

		// The virtual camera is placed at the frame's vertical offset and sized to its
		// half-height, so the frame fills the square vertically.
		virtualCamera.transform.localPosition = new Vector3(0f, -virtualCameraOffsetY, -1f);
		virtualCamera.orthographicSize = virtualCameraOrthoSize;
		virtualCamera.targetTexture = rt;
		virtualCamera.Render();

		RenderTexture.active = rt;
		if(!RenderTexture.active.IsCreated()) 
		{
			RenderTexture.active.Create();
			RenderTexture.active = rt;
		}

		// ReadPixels copies from the active render texture. The x start centres the crop: with
		// 1792 x 1588, it is (1792 - 1588) / 2 = 102.
		shareTex.ReadPixels(new Rect((shareTex.height - shareTex.width)/2f, 0, shareTex.width, shareTex.height), 0, 0);
		shareTex.Apply();
		
		// Releasing the active target and the camera's target before Destroy leaves no live
		// reference to the destroyed texture.
		RenderTexture.active = null;
		virtualCamera.targetTexture = null;
		Destroy(rt);
		byte[] bytes = shareTex.EncodeToPNG();
		File.WriteAllBytes (destination, bytes);
		bytes = null;

		if (!Application.isEditor)
		{
			int SDK_INT;
			using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
			{
				SDK_INT = version.GetStatic<int>("SDK_INT");
			}

			if (SDK_INT < 24)
			{
				AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
				AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
				intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
				{
					AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
					AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
					intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
				}
				intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
				intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
				intentObject.Call<AndroidJavaObject>("setType", "image/png");

				AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
				activityObject.Call("startActivity", intentObject);
			}
			else
			{
				AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaClass fileProvider = new AndroidJavaClass("android.support.v4.content.FileProvider");
				AndroidJavaObject javaFileObject = new AndroidJavaObject("java.io.File", destination);
				// The authority string has to match the FileProvider declared in the app's
				// manifest, or getUriForFile fails.
				AndroidJavaObject uriObject = fileProvider.CallStatic<AndroidJavaObject>("getUriForFile", currentActivity, "com.belmeto.coloring.adult.fileProvider", javaFileObject);

				AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
				AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
				intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
				intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
				intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
				intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
				intentObject.Call<AndroidJavaObject>("setType", "image/png");

				currentActivity.Call("startActivity", intentObject);
			}
		}
		// The flag is cleared once startActivity has been called, not when the user finishes
		// sharing.
		isProcessing = false;
	}
}
