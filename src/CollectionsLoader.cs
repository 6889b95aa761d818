/*
 * Builds and maintains the scrollable list of collection buttons. Collections from GameController
 * are sorted by sortOrder, and a preview asset bundle is looked up for each one, first in
 * streaming assets and then in persistent data. When a preview is found, a button is made with its
 * localized name and preview sprite; otherwise a preview download is requested. Collections added
 * later are animated in: the list scrolls to the top and an empty slot grows at the front. The
 * button fills that slot when the tween completes. The last instance to run Awake is exposed
 * statically through Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.UI;

public class CollectionsLoader : MonoBehaviour
{
    protected static CollectionsLoader _instance;
    public static CollectionsLoader Instance
    {
        get { return _instance; }
    }

    public NewCollectionsPanelScript newCollectionsPanelScript;
    public InfoPanelScript noInternetPanelScript;
    public CollectionController collectionPrefab;
    public RectTransform emptySlotPrefab;
    public RectTransform BannerAds;

    ScrollRect collectionScroll;

    void Awake()
    {
        _instance = this;

        // The ScrollRect is expected two levels up the hierarchy from this content object.
        collectionScroll = transform.parent.parent.GetComponent<ScrollRect>();        

        // Buttons are built here only when GameController exists and its collection structure is
        // already loaded; otherwise Awake builds nothing.
        if (GameController.Instance != null)
        {
            if(GameController.Instance.IsStructLoaded)
            {
                InstantiateCollections();
            }        
        }   
    }

    public void InstantiateCollections()
    {
        // The shared array itself is sorted in place, so every reader of cbs.collectionsArray sees
        // the sortOrder order afterwards.
        System.Array.Sort(GameController.Instance.cbs.collectionsArray, delegate (Collection c1, Collection c2)
        {
            return c1.sortOrder.CompareTo(c2.sortOrder);
        });

        for (int i = 0; i < GameController.Instance.cbs.collectionsArray.Length; i++)
        {
            int itemCol = GameController.Instance.cbs.collectionsArray[i].collectionID;
            AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.streamingAssetsPath, "previews/" + itemCol));

            if (myLoadedAssetBundle == null)
            {
                myLoadedAssetBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.persistentDataPath, "previews/" + itemCol));
                
                if (myLoadedAssetBundle == null)
                {
                    // A missing preview starts a download once Firebase is initialised, and no button
                    // is made now; it has to be added later, e.g. through InstantiateToSlot.
                    GameController.Instance.loader.LoadOnePreview(GameController.Instance.cbs.collectionsArray[i].collectionID);
                }
                else
                {
                    InstantiateCollection(myLoadedAssetBundle, itemCol);
                }
            }
            else
            {
                InstantiateCollection(myLoadedAssetBundle, itemCol);
            }
        }

        // The banner tile is placed at sibling index 3, so it follows the first three children.
        var banner = Instantiate(BannerAds);
        banner.transform.SetParent(transform, false);
        banner.transform.SetSiblingIndex(3);
    }

    /// <summary>
    /// Creates one button from a loaded preview bundle and parents it under this object, or under
    /// parent when given. The bundle is unloaded with false after the sprite is read, so the sprite
    /// stays in use while the bundle itself is released.
    /// </summary>
    public CollectionController InstantiateCollection(AssetBundle myLoadedAssetBundle, int colID, Transform parent = null)
    {
        var item = Instantiate(collectionPrefab);
        // colID is expected to exist in collectionsArray; the matching entry supplies the fallback
        // name and, for ID 14, the list of images.
        var currentCollectionObject = System.Array.Find(GameController.Instance.cbs.collectionsArray, c => c.collectionID == colID);
        item.colID = colID;

        // Only collection 14 checks for a new badge: the badge shows when any image of its first
        // book has a stored flag of 0, and a missing key counts as 1.
        if (colID == 14)
        {
            for (int i = 0; i < currentCollectionObject.booksArray[0].imagesOrder.Length; i++)
            {
                if (PlayerPrefs.GetInt("c_" + colID + "_b_0_i_" + i, 1) == 0)
                {
                    item.NewIcon.SetActive(true);
                    // The badge is mirrored horizontally on alternate positions. For example, with
                    // 10 collections and sortOrder 4, the sum 14 is even, so the badge's x is
                    // negated.
                    if ((GameController.Instance.cbs.collectionsArray.Length + currentCollectionObject.sortOrder) % 2 == 0)
                    {
                        item.NewIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-item.NewIcon.GetComponent<RectTransform>().anchoredPosition.x, item.NewIcon.GetComponent<RectTransform>().anchoredPosition.y);

                    }
                    break;
                }
            }
        }


        // The localization lookup returns an error marker for an unknown key; in that case the
        // name stored in the collection data is used instead.
        string collectionName = SunCubeStudio.Localization.LocalizationService.Instance.GetTextByKey("collection" + colID);
        if (collectionName == "[ERROR KEY " + ("collection" + colID) + "]")
        {
            collectionName = currentCollectionObject.collectionName;
        }
        item.transform.GetChild(1).GetComponent<Text>().text = collectionName;

        // Child 0 holds the preview image; the sprite inside the bundle is named after the
        // collection ID.
        item.transform.GetChild(0).GetComponent<Image>().sprite = myLoadedAssetBundle.LoadAsset<Sprite>(colID.ToString());
        myLoadedAssetBundle.Unload(false);

        if (parent == null)
        {
            item.transform.SetParent(transform, false);
        }
        else
        {
            item.transform.SetParent(parent, false);
        }        

        return item;
    }

    IEnumerator UnloadCo(AssetBundle bundle)
    {
        yield return new WaitForSeconds(0.01f);
        bundle.Unload(false);
    }

    /// <summary>
    /// Fills an animated slot with the button for colID, using the same two-location preview lookup
    /// as InstantiateCollections. Scrolling is re-enabled whether or not the preview was found,
    /// undoing the disable in InstantiateNewCollection.
    /// </summary>
    public void InstantiateToSlot(RectTransform rt, int colID)
    {
        AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.streamingAssetsPath, "previews/" + colID));
        if (myLoadedAssetBundle == null)
        {
            myLoadedAssetBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.persistentDataPath, "previews/" + colID));

            if (myLoadedAssetBundle == null)
            {
                GameController.Instance.loader.LoadOnePreview(colID);
            }
            else
            {
                InstantiateCollection(myLoadedAssetBundle, colID, rt);
            }
        }
        else
        {
            InstantiateCollection(myLoadedAssetBundle, colID, rt);
        }
        collectionScroll.enabled = true;
    }

    /// <summary>
    /// Disables scrolling, tweens the list back to the top and grows a new empty slot at the front,
    /// then fills it through InstantiateToSlot.
    /// </summary>
    public void InstantiateNewCollection(int colID)
    {
        collectionScroll.enabled = false;
        // Duration grows with scroll distance: at y = 2800 it is 0.5 + 2800/5600 = 1.0 second, and
        // negative positions count as 0, which gives 0.5 seconds.
        float moveTimeCollections = 0.5f + (Mathf.Max(0, transform.GetComponent<RectTransform>().anchoredPosition.y) / 5600f);
        transform.GetComponent<RectTransform>().DOAnchorPosY(0, moveTimeCollections);
        var slot = Instantiate(emptySlotPrefab);
        slot.transform.SetParent(transform, false);
        slot.transform.SetAsFirstSibling();
        // The slot grows to a height of 363 over the same time as the scroll, and only after that
        // is the button built into it.
        slot.DOSizeDelta(new Vector2(slot.sizeDelta.x, 363f), moveTimeCollections).OnComplete(() => { InstantiateToSlot(slot, colID); }); ;
    }

    /// <summary>
    /// Only records the ID on the new-collections panel; this call creates no button.
    /// </summary>
    public void AddNewCollection(int colID)
    {
        newCollectionsPanelScript.newCollectionsIDs.Add(colID);
    }

    public void ShowNewCollections()
    {
        // New collections are offered only when there are fewer buttons than collections; the
        // banner tile is not a button.
        if (transform.childCount - 1 < GameController.Instance.cbs.collectionsArray.Length)
        {
            newCollectionsPanelScript.gameObject.SetActive(true);
            newCollectionsPanelScript.ShowPanel();
        }
    }

    /// <summary>
    /// The no-internet bar stays shown for 5 seconds before it slides back.
    /// </summary>
    public void ShowNoInternetReachable()
    {
        noInternetPanelScript.gameObject.SetActive(true);
        noInternetPanelScript.ShowBar(5f);
    }

    /// <summary>
    /// Reapplies the order after sortOrder changes. Each matching button is moved to the sibling
    /// index equal to its collection's sortOrder, so sortOrder values act as direct positions among
    /// all children, the banner tile included.
    /// </summary>
    public void ChangeCollectionOrder()
    {
        System.Array.Sort(GameController.Instance.cbs.collectionsArray, delegate (Collection c1, Collection c2)
        {
            return c1.sortOrder.CompareTo(c2.sortOrder);
        });

        for(int i=0; i < GameController.Instance.cbs.collectionsArray.Length; i++)
        {
            int itemCol = GameController.Instance.cbs.collectionsArray[i].collectionID;

            for (int j=0; j< transform.childCount; j++)
            {
                // Children without a CollectionController, such as the banner tile, are passed over.
                if(transform.GetChild(j).GetComponent<CollectionController>() != null && transform.GetChild(j).GetComponent<CollectionController>().colID == itemCol)
                {
                    transform.GetChild(j).SetSiblingIndex(GameController.Instance.cbs.collectionsArray[i].sortOrder);
                    break;
                }
            }          
        }
    }
}
