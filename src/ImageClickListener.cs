/*
 * Drives one collection tile. Start decides whether the picture is new or locked and then draws it
 * with per-layer colors. A saved .clrs file supplies the colors; without one, a tile is plain
 * white and drawn semi-transparent when locked. A click either opens the rewarded-video dialog for
 * a locked picture or hands the SVG and any saved colors to the coloring controller. UnlockImage
 * redraws at full alpha.
 */
using UnityEngine;
using SVGImporter;
using System.IO;
using UnityEngine.UI;

public class ImageClickListener : MonoBehaviour {

	public Material RectMaterial;
	private byte blockedAlpha=255;
	private bool alreadyColored;
	public int imageID;
	public GameObject NewIcon;
	public GameObject RewardedVideo;
	private bool IsNewImage;
	private bool IsLockedImage;

	string path;

	Color[] meshColors;

	void Start(){
		// One saved file per collection and imageID, under persistentDataPath.
		path = Application.persistentDataPath + "/SavedImages/Collection"+ImagesContentManager.Instance.currentCollection +"/" +imageID + ".clrs";
		// The flag defaults to 1, so a picture counts as new only when 0 was stored; the new icon
		// is shown only in collection 14.
		IsNewImage = PlayerPrefs.GetInt("c_"+ ImagesContentManager.Instance.currentCollection+"_b_" + 0 +"_i_" + imageID.ToString(), 1) == 0;
		if (IsNewImage && ImagesContentManager.Instance.currentCollection == 14) {
			NewIcon.SetActive (true);
		}
		for(int i = 0; i < ImagesContentManager.Instance.blockedImages.Length; i++){
			// A picture is locked only if its ID is listed in blockedImages, its
			// "Collection<n>Image_<id>" flag is 0 and no-ads is not purchased; locked tiles use
			// alpha 130.
			if (imageID == ImagesContentManager.Instance.blockedImages [i] && PlayerPrefs.GetInt ("Collection"+ImagesContentManager.Instance.currentCollection+"Image_" + imageID.ToString(),0) == 0 && !GameController.Instance.ads.isNoADSPurchased) {
				IsLockedImage = true;
				blockedAlpha = 130;
				RewardedVideo.SetActive (true);

			}
		}
		StartLoading ();

	}

	public void StartLoading(){
		
		DrawImage ();
	}
	public void OnButtonClick(){
		//так как при перезапуске он зажимает и отпускает сразу же палец
		if (Time.timeSinceLevelLoad > 0.5f) {
			if (IsNewImage) {
				NewIcon.SetActive (false);
				PlayerPrefs.SetInt ("c_" + ImagesContentManager.Instance.currentCollection + "_b_" + 0 + "_i_" + imageID.ToString(), 1);
			}
			if (IsLockedImage) {
				// The key stored here is the same one Start checks.
				GUIManager.Instance.unlockString = "Collection" + ImagesContentManager.Instance.currentCollection + "Image_" + imageID.ToString ();
				GUIManager.Instance.SetRewardedVideoDialog (true);

			} else {
				GameController.Instance.cc.isCollectionMenuVisited = true;
				PlayerPrefs.SetInt ("CURRENT_IMAGE", imageID);
				// A painted picture is passed with its loaded colors and opens the loading dialog.
				// An unpainted one is passed with null, clears isContinue, loads the
				// ColoringWorkflow scene and shows an interstitial.
				if (alreadyColored) {
					GameController.Instance.cc.SetNewImageProperties (transform.GetChild (1).GetComponent<SVGRenderer> ().vectorGraphics, meshColors);
					GUIManager.Instance.SetLoadingDialogPanel (true);
				} else {
					GameController.Instance.cc.SetNewImageProperties (transform.GetChild (1).GetComponent<SVGRenderer> ().vectorGraphics, null);
					GameController.Instance.cc.isContinue = false;
					MyLoadingSceneManager.LoadScene ("ColoringWorkflow");
					GameController.Instance.ads.ShowInterstitial ();
				}
			}
		}

	}
	/// <summary>
	/// Only redraws the tile; no unlock flag is written here.
	/// </summary>
	public void UnlockImage(){
		IsLockedImage = false;
		blockedAlpha = 255;
		DrawImage ();
		RewardedVideo.SetActive (false);
	}
	void DrawImage(){//Для загрузки изображения

		var svgGraphics = transform.GetChild (1).GetComponent<SVGRenderer> ().vectorGraphics;

		meshColors = new Color[svgGraphics.layers.Length];

		if (File.Exists (path)) {//Если было покрашено

			// Reads a leading Int32, then three bytes R, G, B per layer with alpha set to 255; the
			// loop count is the SVG's layer count.
			using (BinaryReader b = new BinaryReader (File.OpenRead (path))) {

				int length = b.ReadInt32 ();
				
				for (int i = 0; i < meshColors.Length; i++) {
					byte r = b.ReadByte ();
					byte g = b.ReadByte ();
					byte bl = b.ReadByte ();
					meshColors[i] = new Color32 (r, g, bl, 255);

				} 
			}		
			alreadyColored = true;
		} else {//Если не было покрашено

			for (int i = 0; i < meshColors.Length; i++) {
				meshColors[i] = new Color32 (255, 255, 255, blockedAlpha);
			}


			// When the last layer's first shape has depth above 0, that layer gets a light
			// grey-violet instead of white.
			if (svgGraphics.layers [svgGraphics.layers.Length - 1].shapes [0].depth > 0)
				meshColors [svgGraphics.layers.Length - 1] = new Color32 (240, 237, 244, blockedAlpha);

		}



		// ColorsModifier receives the colors and is enabled before UpdateRenderer rebuilds the
		// mesh.
		transform.GetChild (1).GetComponent<ColorsModifier> ().meshColors = meshColors;

		transform.GetChild (1).GetComponent<ColorsModifier> ().enabled = true;
		transform.GetChild (1).GetComponent<SVGRenderer> ().UpdateRenderer ();

		// Non-square canvases switch to RectMaterial: a 400 by 300 canvas gives 300/400 - 1 =
		// -0.25, at least 0.01 in size, and its width and height go into mainTextureOffset.
		if (Mathf.Abs (svgGraphics.canvasRectangle.height / svgGraphics.canvasRectangle.width - 1f) >= 0.01) {
			var meshRenderer = transform.GetChild (1).GetComponent<MeshRenderer> ();

			meshRenderer.material = RectMaterial;

			meshRenderer.material.mainTextureOffset = new Vector2 (svgGraphics.canvasRectangle.width, svgGraphics.canvasRectangle.height);

		}
	}
}
