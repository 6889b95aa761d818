/*
 * Opens a collection when its menu button is clicked. The collection's asset bundle is looked for
 * first in streaming assets and then in persistent data. If neither has it, the shared loader is
 * asked to download it. Once loaded, the bundle is set on GameController, and the collection ID
 * and the button's title are saved to PlayerPrefs. The collection is then converted and the
 * CollectionMenu scene is loaded through the loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;

public class CollectionController : MonoBehaviour
{
    public int colID;
    public GameObject NewIcon;
    public bool isDownloading;

    public void OnButtonClick()
    {
        // Clicks in the first half second after a scene loads are ignored.
        if (Time.timeSinceLevelLoad > 0.5f)
        {
            AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.streamingAssetsPath, colID + "/default"));
            if (myLoadedAssetBundle == null)
            {
                myLoadedAssetBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.persistentDataPath, "collections/" + colID + "/default"));
                if (myLoadedAssetBundle == null)
                {
                    GameController.Instance.loader.LoadOneBook(colID, this);
                }
                else
                {
                    LoadCollectionBundle(myLoadedAssetBundle, colID);
                }
            }
            else
            {
                LoadCollectionBundle(myLoadedAssetBundle, colID);
            }
        }
    }

    void LoadCollectionBundle(AssetBundle myLoadedAssetBundle, int colID)
    {
        // Reopening the collection opened last time marks its menu as visited, which makes
        // ScrollerPositionRememberer restore the saved scroll position there; any other ID clears
        // the flag and becomes the new previous ID.
        if(colID == GameController.Instance.cc.prevCollectionID)
        {
            GameController.Instance.cc.isCollectionMenuVisited = true;
        }
        else
        {
            GameController.Instance.cc.isCollectionMenuVisited = false;
            GameController.Instance.cc.prevCollectionID = colID;
        }

        GameController.Instance.currentCollectionAsset = myLoadedAssetBundle;
        PlayerPrefs.SetInt("CURRENT_COLLECTION", colID);
        // The title comes from the button's second child, which
        // CollectionsLoader.InstantiateCollection fills with the localized name.
        PlayerPrefs.SetString("CURRENT_COLLECTION_NAME", transform.GetChild(1).GetComponent<Text>().text);
        GameController.Instance.analytics.LogContentView(colID);
        GameController.Instance.ConvertCollection(myLoadedAssetBundle, colID);
        MyLoadingSceneManager.LoadScene("CollectionMenu");
        GameController.Instance.ads.ShowInterstitial();
        myLoadedAssetBundle.Unload(false);
    }

    IEnumerator UnloadCo(AssetBundle bundle)
    {
        yield return new WaitForSeconds(0.01f);
        bundle.Unload(false);
    }
}
