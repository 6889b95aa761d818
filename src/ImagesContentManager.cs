/*
 * Builds the picture grid for the collection saved in PlayerPrefs. It takes SVG assets from an
 * asset bundle and orders them by the collection's first book. One ImageClickListener tile is
 * created per asset. An ad tile is added when the count is odd. The bundle is unloaded when this
 * component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.IO;
using SVGImporter;

public class ImagesContentManager : MonoBehaviour {

	public ImageClickListener imagePrefab;
	public AdsImage adsPrefab;

	public Transform ContentStorage;

	public Text CollectionName;

	protected static ImagesContentManager _instance;
	AssetBundle assetBundle;
	public bool unloadAll;

	public int[] blockedImages;

	public int currentCollection{ get; protected set; }
	public int currentImage { get; protected set; }

	public static ImagesContentManager Instance
	{
		get
		{  
			return _instance;  
		}
	}

	void Awake()
	{
		_instance = this;
		currentCollection = PlayerPrefs.GetInt("CURRENT_COLLECTION", 0);

		CollectionName.text = PlayerPrefs.GetString ("CURRENT_COLLECTION_NAME");




		// Array.Find returns null when no collection matches, and reading booksArray then throws.
		blockedImages = Array.Find(GameController.Instance.cbs.collectionsArray, c1 => c1.collectionID == currentCollection).booksArray [0].blockedImages;

		SetNewImages(currentCollection);
	}
	public void SetNewImages(int collection)
	{

		//asset bundle for current workflow
		if (GameController.Instance.currentCollectionAsset != null) {

			assetBundle = GameController.Instance.currentCollectionAsset;
			
		} else {

			// Bundles are tried in order: the one GameController holds, then streaming assets at
			// "<currentCollection>/default", then persistent data at
			// "collections/<collection>/default".
			assetBundle = AssetBundle.LoadFromFile (Path.Combine (Application.streamingAssetsPath, (currentCollection) +"/default"));

			if (assetBundle == null) {
				
				assetBundle = AssetBundle.LoadFromFile (Path.Combine (Application.persistentDataPath, ("collections/" + collection) +"/default"));

				if (assetBundle == null) {


					// No bundle found: the grid stays empty.
					return;
				}
			}


		}
		//parsing images from asset bundle
		SVGAsset[] vectorsArray = assetBundle.LoadAllAssets<SVGImporter.SVGAsset> ();

		Book book = Array.Find(GameController.Instance.cbs.collectionsArray, c1 => c1.collectionID == currentCollection).booksArray [0];

		int[] imagesOrder = book.imagesOrder;

		//instantiate images
		for (int i = 0; i < vectorsArray.Length; i++) {

			var newImage = Instantiate(imagePrefab);
			// imagesOrder maps tile position to asset index, so it needs an entry per asset and
			// every entry must be a valid asset index.
			newImage.imageID = imagesOrder[i];

			newImage.transform.GetChild(1).GetComponent<SVGRenderer>().vectorGraphics = vectorsArray[imagesOrder[i]];
			// Both axes use the width ratio so the picture keeps its proportions: a canvas 887.6
			// wide scales by about 0.5.
			newImage.transform.GetChild(1).localScale = new Vector2(443.8028f/vectorsArray[imagesOrder[i]].canvasRectangle.width, 443.8028f/vectorsArray[imagesOrder[i]].canvasRectangle.width);

			newImage.transform.SetParent(ContentStorage, false);

		}
		currentCollection = collection;

		if (vectorsArray.Length % 2 != 0) {            

			var ad = Instantiate (adsPrefab);
			ad.transform.SetParent (ContentStorage, false);
			// The ad goes at sibling 4 for even collection IDs and 5 for odd ones.
			ad.transform.SetSiblingIndex (currentCollection % 2 == 0 ? 4 : 5);

		}
	}
	void OnDisable(){
		// This unloads the bundle even when GameController supplied it; unloadAll decides whether
		// assets loaded from it are unloaded too.
		if (assetBundle != null)
			assetBundle.Unload (unloadAll);
	}
	/// <summary>
	/// Matches every picture child by imageID, so duplicate IDs all unlock; the ad tile is skipped.
	/// </summary>
	public void UnlockImage(int imageID){
		for (int i = 0; i < ContentStorage.childCount; i++) {
			if (ContentStorage.GetChild (i).GetComponent<ImageClickListener>() != null && ContentStorage.GetChild (i).GetComponent<ImageClickListener>().imageID == imageID) {
				ContentStorage.GetChild (i).GetComponent<ImageClickListener>().UnlockImage ();
			}
		}
	}
}
