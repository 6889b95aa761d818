/*
 * Downloads remote coloring-book content at startup and on demand. Start leads to a dependency
 * check, then to setting up the database and the storage root. If the remote version number is
 * greater than the one saved in PlayerPrefs, an asset bundle is downloaded; its struct and
 * localization text replace the saved ones, and its appended collections get previews.
 * LoadOnePreview and LoadOneBook fetch single files into persistentDataPath and drive the
 * collection UI. Each continuation is posted back to the caller's synchronization context, so its
 * Unity and PlayerPrefs calls run there.
 */
using UnityEngine;
using System.Collections;
using Firebase.Storage;
using Firebase.Unity.Editor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using DG.Tweening;
using Firebase.Database;
using Firebase;
using UnityEngine.UI;

public class LoaderManager : MonoBehaviour
{
	/// <summary>
	/// Storage folder named by STORAGE_CHILD under the bucket root. It stays null until
	/// InitializeFirebase runs, and every download path starts from it.
	/// </summary>
	private StorageReference storage_ref;

	private string API_PLATFORM = "API_ANDROID_2";
	private string STORAGE_CHILD = "android";

	private string DATABASE_URL = "https://YOUR_PROJECT_ID.firebaseio.com/";
	private string STORAGE_URL = "gs://YOUR_PROJECT_ID.appspot.com";
	private bool _firebaseIsInitialized = false;

	/// <summary>
	/// Number of collections appended by the last LoadInfo. LoadOnePreview compares its success
	/// counter to this value.
	/// </summary>
	public int newCollectionsCount;
	private int loadedColletcionsCount;
	/// <summary>
	/// Running hide coroutine of each collection's no-internet warning, kept so a repeated warning
	/// can stop the earlier timer.
	/// </summary>
	private Dictionary<CollectionController, Coroutine> disactiveCos = new Dictionary<CollectionController, Coroutine>();

	void Start()
	{
		Init();
	}

	public void Init()
	{
		// The flag is set before the asynchronous check starts, so a second call while the check
		// is pending does nothing.
		if (!_firebaseIsInitialized)
		{
			_firebaseIsInitialized = true;
			// The continuation runs on the caller's synchronization context, Unity's main thread
			// when called from Start, which the later Unity calls need.
			FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
			{
				var dependencyStatus = task.Result;
				if (dependencyStatus == DependencyStatus.Available)
				{
					InitializeFirebase();
				}
				else
				{
					Debug.LogError(string.Format(
						"Could not resolve all Firebase dependencies: {0}", dependencyStatus));
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}
	}

	private void InitializeFirebase()
	{
		FirebaseApp app = FirebaseApp.DefaultInstance;

		FirebaseEditorExtensions.SetEditorDatabaseUrl(app, DATABASE_URL);
		storage_ref = FirebaseStorage.DefaultInstance.GetReferenceFromUrl(STORAGE_URL).Child(STORAGE_CHILD);

		_firebaseIsInitialized = true;

		CheckAPIVersion();
	}

	/// <summary>
	/// Reads the value at API_PLATFORM as an integer and compares it to the saved API value, which
	/// defaults to 1. Only a greater remote value starts LoadInfo; for example, saved 3 and remote
	/// 4 load bundle info4. The method returns before the read finishes.
	/// </summary>
	private bool CheckAPIVersion()
	{
		int databaseAPI = -1;

		FirebaseDatabase.DefaultInstance
		.GetReference(API_PLATFORM)
		.GetValueAsync().ContinueWith(task =>
		{
			if (task.IsFaulted)
			{
			}
			else if (task.IsCompleted)
			{
				DataSnapshot snapshot = task.Result;
				databaseAPI = int.Parse(snapshot.GetRawJsonValue());

				if(PlayerPrefs.GetInt("API", 1) < databaseAPI)
				{
					LoadInfo(databaseAPI);
				}
			}
		}, TaskScheduler.FromCurrentSynchronizationContext());

		return true;
	}
		
	/// <summary>
	/// Downloads info&lt;version&gt;/info, up to 5 MiB, and overwrites persistentDataPath/info with
	/// it before loading the bundle from that file.
	/// </summary>
	private void LoadInfo(int databaseAPI)
	{
		string local_url = Path.Combine(Application.persistentDataPath, "info");

		storage_ref.Child("info" + databaseAPI.ToString()).Child("info")
			.GetBytesAsync(5 * 1024 * 1024).ContinueWith((Task<byte[]> task) => {
				if (task.IsFaulted || task.IsCanceled)
				{
					Debug.Log(task.Exception);
				}
				else
				{
					byte[] bytes = task.Result;
					File.WriteAllBytes(local_url, bytes);

					// Length of the collections array before it is replaced. Collections past this
					// index in the new struct count as new.
					int startCol = GameController.Instance.cbs.collectionsArray.Length;

					var bundle = AssetBundle.LoadFromFile(local_url);

					var cbsLocal = bundle.LoadAsset<TextAsset>("struct");
					PlayerPrefs.SetString("COLORING_BOOK_STRUCT", cbsLocal.text);
					var cbsLoad = JsonUtility.FromJson<ColoringBookStruct>(cbsLocal.text);

					var localizationLocal = bundle.LoadAsset<TextAsset>("localize");
					PlayerPrefs.SetString("LOCALIZE", localizationLocal.text);
					SunCubeStudio.Localization.LocalizationService.Instance.Initialize();

					int loadedStructsCount = cbsLoad.collectionsArray.Length;
					// Example: 5 collections before and 7 in the bundle give 2, so indices 5 and 6
					// are marked and previewed. An equal or smaller count marks nothing.
					newCollectionsCount = loadedStructsCount - startCol;

					if(newCollectionsCount > 0)
					{
						for(int i = 0; i < newCollectionsCount; i++)
						{
							MarkImagesAsNew(cbsLoad.collectionsArray[startCol+i]);
							LoadOnePreview(cbsLoad.collectionsArray[startCol+i].collectionID);
						}
					}

					// The saved version changes only on a successful download, so a failed one is
					// requested again on the next version check.
					GameController.Instance.cbs = cbsLoad;
					PlayerPrefs.SetInt("API", databaseAPI);

					// Unload(false) frees the bundle but keeps the text assets already loaded from
					// it.
					bundle.Unload(false);
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
	}

	IEnumerator UnloadCo(AssetBundle bundle)
	{
		yield return new WaitForSeconds(0.01f);
		bundle.Unload(false);
	}

	/// <summary>
	/// Writes 0 under c_&lt;id&gt;_b_0_i_&lt;index&gt; for every image index of the collection's
	/// first book. For example, collection 12 with 3 images writes keys for i = 0, 1 and 2.
	/// </summary>
	private void MarkImagesAsNew(Collection c)
	{
		int cID = c.collectionID;
		for (int i= 0; i < c.booksArray[0].imagesOrder.Length; i++)
		{
			PlayerPrefs.SetInt("c_" + cID + "_b_0_i_" + i, 0);
		}
	}

	/// <summary>
	/// Reads a whole struct as JSON from CB_Android2 and sorts its collections by sortOrder. If it
	/// differs from the current struct, it is stored in PlayerPrefs and GameController. Previews
	/// are fetched only when the new array is longer.
	/// </summary>
	void GetNewCBStruct()
	{
		FirebaseDatabase.DefaultInstance
		.GetReference("CB_Android2")
		.GetValueAsync().ContinueWith(task =>
		{
			if (task.IsFaulted)
			{
			}
			else if (task.IsCompleted)
			{
				DataSnapshot snapshot = task.Result;
				ColoringBookStruct newStruct = JsonUtility.FromJson<ColoringBookStruct>(snapshot.GetRawJsonValue());

				Array.Sort(newStruct.collectionsArray, delegate (Collection c1, Collection c2) {
					return c1.sortOrder.CompareTo(c2.sortOrder);
				});

				if (!newStruct.Equals(GameController.Instance.cbs))
				{
					if(newStruct.collectionsArray.Length > GameController.Instance.cbs.collectionsArray.Length)
					{
						int[] oldIds = new int[GameController.Instance.cbs.collectionsArray.Length];
						int[] newIds = new int[newStruct.collectionsArray.Length];

						for (int i = 0; i < GameController.Instance.cbs.collectionsArray.Length; i++)
							oldIds[i] = GameController.Instance.cbs.collectionsArray[i].collectionID;
						for (int i = 0; i < newStruct.collectionsArray.Length; i++)
							newIds[i] = newStruct.collectionsArray[i].collectionID;

						// Except yields the distinct IDs of newIds that are absent from oldIds;
						// for example, old 1,2 and new 1,2,5,3 give 5,3.
						IEnumerable<int> previewIDsToDownload = newIds.Except(oldIds);
						LoadNewPreviews(previewIDsToDownload);
					}

					PlayerPrefs.SetString("COLORING_BOOK_STRUCT", JsonUtility.ToJson(newStruct));
					GameController.Instance.cbs = newStruct;
				}
			}
		}, TaskScheduler.FromCurrentSynchronizationContext());
	}

	/// <summary>
	/// Starts one preview download per ID. Each call returns at once, and the downloads may finish
	/// in any order.
	/// </summary>
	private void LoadNewPreviews(IEnumerable<int> previewIDs)
	{
		for(int i = 0; i < previewIDs.Count(); i++)
		{
			int colID = previewIDs.ElementAt(i);
			LoadOnePreview(colID);
		}
	}

	/// <summary>
	/// Saves the image at previews/&lt;id&gt; to persistentDataPath/previews/&lt;id&gt;. Each
	/// success adds one to the counter and, when a CollectionsLoader exists, adds the collection.
	/// Once the counter equals newCollectionsCount, the new collections are shown; for example,
	/// with a count of 2 the second success triggers ShowNewCollections. A failed download is not
	/// counted.
	/// </summary>
	public void LoadOnePreview(int colID)
	{
		// Before Firebase is initialised there is no storage to ask; the next menu load asks again.
		if (storage_ref == null)
			return;
		if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "previews")))
		{
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "previews"));
		}
		string local_url = Path.Combine(Application.persistentDataPath, "previews/" + colID);

		storage_ref.Child("previews").Child(colID.ToString()).GetBytesAsync(5 * 1024 * 1024).ContinueWith((Task<byte[]> task) => {
			if (task.IsFaulted || task.IsCanceled)
			{
				Debug.Log(task.Exception);
			}
			else
			{
				//load success
				byte[] bytes = task.Result;
				File.WriteAllBytes(local_url, bytes);

				loadedColletcionsCount++;

				if (CollectionsLoader.Instance != null)
				{
					CollectionsLoader.Instance.AddNewCollection(colID);
					if (loadedColletcionsCount == newCollectionsCount)
					{
						CollectionsLoader.Instance.ShowNewCollections();
					}
				}
			}
		}, TaskScheduler.FromCurrentSynchronizationContext());
	}

	/// <summary>
	/// Downloads collections/&lt;id&gt;/default while a looping fill spins on the third child, then
	/// calls OnButtonClick on success. isDownloading keeps repeated taps from starting a second
	/// request while one runs.
	/// </summary>
	public void LoadOneBook(int colID, CollectionController cc)
	{
		if (!cc.isDownloading)
		{
			cc.isDownloading = true;

			// downloading panel image
			cc.transform.GetChild(2).gameObject.SetActive(true);
			cc.transform.GetChild(2).GetChild(1).GetComponent<Image>().fillAmount = 0;
			// The fill goes from 0 to 1 every second, endlessly (-1 loops), until DOKill stops it.
			cc.transform.GetChild(2).GetChild(1).GetComponent<Image>().DOFillAmount(1f, 1f).SetLoops(-1).SetEase(Ease.Linear);

			// create folder
			if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "collections")))
			{
				Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "collections"));
			}

			// create book folder
			if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "collections/" + colID)))
			{
				Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "collections/" + colID));
			}

			string local_url = Path.Combine(Application.persistentDataPath, "collections/" + colID + "/default");

			storage_ref.Child("collections").Child(colID.ToString()).Child("default")
				.GetBytesAsync(5*1024*1024).ContinueWith((Task<byte[]> task) => {
				if (task.IsFaulted || task.IsCanceled)
				{
					Debug.Log(task.Exception);
					// Stops the fill tween and hides the panel, so a further tap tries again.
					cc.transform.GetChild(2).GetChild(1).GetComponent<Image>().DOKill();
					cc.transform.GetChild(2).gameObject.SetActive(false);
					cc.isDownloading = false;
				}
				else
				{
					//load success
					byte[] bytes = task.Result;
					File.WriteAllBytes(local_url, bytes);

					cc.OnButtonClick();

					cc.isDownloading = false;
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());

			// Checked right after the request starts, not in its continuation. With no network,
			// the spinner is hidden and the fourth-child warning fades in while the request still
			// runs. isDownloading is cleared so a later tap can start a new request.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				cc.transform.GetChild(2).GetChild(1).GetComponent<Image>().DOKill();
				cc.transform.GetChild(2).gameObject.SetActive(false);

				cc.transform.GetChild(3).GetComponent<Image>().DOKill();
				// Alpha is reset to 0 so each 3 s fade-in starts from invisible.
				cc.transform.GetChild(3).GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
				// An earlier hide timer of this collection is stopped, so it cannot hide the new warning.
				if (disactiveCos.ContainsKey(cc)) StopCoroutine(disactiveCos[cc]);
				cc.transform.GetChild(3).gameObject.SetActive(true);
				cc.transform.GetChild(3).GetComponent<Image>().DOFade(1f, 3f).SetEase(Ease.OutCirc);
				cc.isDownloading = false;

				disactiveCos[cc] = StartCoroutine(DisactiveCo(cc));
				CollectionsLoader.Instance.ShowNoInternetReachable();
			}
		}
	}

	/// <summary>
	/// Hides the warning after 3.5 s, half a second after its 3 s fade ends.
	/// </summary>
	IEnumerator DisactiveCo(CollectionController cc)
	{
		yield return new WaitForSeconds(3.5f);
		cc.transform.GetChild(3).gameObject.SetActive(false);
	}
}
