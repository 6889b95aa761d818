/*
 * Fills pre-placed ContentStorage slots with SVG assets loaded from Resources for the collection
 * saved in PlayerPrefs. Unused slots are hidden. Awake registers the instance and fills the slots
 * right away.
 */
using UnityEngine;


using SVGImporter;




public class tmpCM : MonoBehaviour
{

	

    // 画像データクラス
    public class ImageData
    {

        // バイトデータ
        public byte[] ImageBytes;

        // コンストラクタ
        public ImageData(byte[] _bytes)
        {

            // Copies the bytes one by one into a new array of the same length.
            ImageBytes = new byte[_bytes.Length];
            for (int i = 0; i < ImageBytes.Length; i++)
            {

                ImageBytes[i] = _bytes[i];
            }
        }
    }

   


	
    public Transform ContentStorage;

	public UnityEngine.UI.Text CollectionName;

	protected static tmpCM _instance;

	

	public int currentCollection{ get; protected set; }
	public int currentImage { get; protected set; }

    public static tmpCM Instance
    {   get
        {  
            return _instance;  
        }
    }

    void Awake()
    {
        _instance = this;
        currentCollection = PlayerPrefs.GetInt("CURRENT_COLLECTION", 0);

		CollectionName.text = PlayerPrefs.GetString ("CURRENT_COLLECTION_NAME");

		SetNewImages(currentCollection);


		
    }
	/// <summary>
	/// Only stores the number.
	/// </summary>
	public void SetCurrentImage(int imgN)
	{
		currentImage = imgN;
	}

	public void SetNewImages(int collection)
	{



		//получаем картинки из ресурсов
		var vectorsArray = Resources.LoadAll<SVGAsset> ("Vector/" + collection);





		for(int i = 0; i < vectorsArray.Length;i++)
		{

			// Needs at least as many children as assets; each slot's SVGRenderer sits on the first
			// child of its first child.
			ContentStorage.GetChild(i).gameObject.SetActive(true);


			Transform s = ContentStorage.GetChild (i).GetChild(0);

			s.GetChild(0).GetComponent<SVGRenderer>().vectorGraphics = vectorsArray[i];

 






		}
		// Hides the slots left over from a larger collection.
		for (int i = vectorsArray.Length; i < ContentStorage.childCount; i++)
			ContentStorage.GetChild(i).gameObject.SetActive(false);


		currentCollection = collection;

		


    }
	public void RefreshContentStatus()
	{
	}


}
