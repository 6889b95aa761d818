/*
 * Persistent singleton that wires up the app's controllers, loads the coloring book structure,
 * schedules a reminder notification and converts older saved coloring images into per-layer color
 * files. Awake gathers sibling components, then parses the structure JSON from PlayerPrefs or a
 * bundled resource and hands off to the collection and loader code. Start runs one-time cleanup,
 * counts launches and reschedules the notification. ConvertCollection reads saved PNGs, samples
 * colors at anchor points, finds the top SVG layer under each point with GetHighestLayerAtPoint,
 * InsideShape and PointInTriangle, and writes a .clrs file.
 */
using System;
using UnityEngine;

public class GameController : MonoBehaviour
{
    protected static GameController _instance;

    public CanvasController cc { get; private set; }
    public AnalyticsController analytics { get; private set; }
    public AdvertismentScript ads { get; private set; }
    public MyPurchaser purchaser { get; private set; }
    public LoaderManager loader { get; private set; }
    public PathWays path { get; private set; }

    public int API_VERSION { get { return api_version; } }
    public bool IsStructLoaded { get { return isStructLoaded; } }

    public bool shouldShowInfo = true;

    private bool isStructLoaded = false;

    public AssetBundle currentCollectionAsset { get; set; }

    public static GameController Instance
    {
        get
        {
            return _instance;
        }
    }

    public ColoringBookStruct cbs = new ColoringBookStruct();

    /// <summary>
    /// Rows are indexed by collection ID, ten rows for IDs 0 to 9. Each value is a 1-based image
    /// number, and ConvertCollection subtracts one to get the saved file and SVG asset index.
    /// </summary>
    public int[][] imagesOrder = new int[][]
    {
        new int[]{ 8, 1, 2, 3, 6, 4, 7, 5 },
        new int[]{ 1, 2, 3, 4, 5, 6, 7 },
        new int[]{ 1, 2, 3, 4, 5 },
        new int[]{ 1, 2, 3, 4, 5, 6, 7, 8 },
        new int[]{ 1, 2, 3, 4, 6, 7, 5 },
        new int[]{ 1, 2, 3, 4 },
        new int[]{ 7, 3, 6, 2, 1, 4, 5 },
        new int[]{ 1, 8, 2, 3, 4, 5, 6, 7 },
        new int[]{ 1, 2, 3, 4, 5, 6 },
        new int[]{ 1, 2, 3, 4, 5, 6 }
    };

    private int api_version = 3;

    /// <summary>
    /// Name of the bundled TextAsset holding the default structure JSON, used when no usable stored
    /// copy exists.
    /// </summary>
    private string CB_STRUCT = "CB_Android";

    private void Awake()
    {
        if (_instance == null)
        {
            // Only the first instance survives; it persists across scene loads, and later
            // duplicates destroy themselves.
            _instance = this;
            DontDestroyOnLoad(gameObject);
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Init must run before LoadStruct, because LoadStruct ends with loader.Init and loader
            // is assigned in Init.
            Init();
            LoadStruct();
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void LoadStruct()
    {
        string fileData = string.Empty;


        // The stored copy is reused only when both COLORING_BOOK_STRUCT and API exist; otherwise
        // the bundled JSON replaces it and HardcodeMarkEaster resets its keys.
        if (PlayerPrefs.HasKey("COLORING_BOOK_STRUCT"))
        {
            if(!PlayerPrefs.HasKey("API"))
            {
                fileData = Resources.Load<TextAsset>(CB_STRUCT).text;
                PlayerPrefs.SetString("COLORING_BOOK_STRUCT", fileData);
                HardcodeMarkEaster();
            }
            else
                fileData = PlayerPrefs.GetString("COLORING_BOOK_STRUCT");
                       
        } else
        {
            fileData = Resources.Load<TextAsset>(CB_STRUCT).text;
            PlayerPrefs.SetString("COLORING_BOOK_STRUCT", fileData);
            HardcodeMarkEaster();
        }

        // Set after the check above, so a missing API key causes exactly one reload from the
        // bundled resource.
        if (!PlayerPrefs.HasKey("API"))
        {
            PlayerPrefs.SetInt("API", 1);
        }

        // cbs and isStructLoaded are set before CollectionsLoader builds the collections, so it
        // can read the parsed structure.
        cbs = JsonUtility.FromJson<ColoringBookStruct>(fileData);
        isStructLoaded = true;

        CollectionsLoader.Instance.InstantiateCollections();

        loader.Init();
    }
    
    private void HardcodeMarkEaster()
    {
        // Writes 0 to four keys, c_5_b_0_i_4 through c_5_b_0_i_7.
        for (int i = 4; i < 8; i++)
        {
            PlayerPrefs.SetInt("c_" + 5 + "_b_0_i_" + i, 0);
        }
    }
    private void Start()
    {
        DoSomeStuff();
    }

    private void Init()
    {
        // Each reference comes from a component on this same GameObject; a missing component
        // leaves its property null.
        cc = GetComponent<CanvasController>();
        analytics = GetComponent<AnalyticsController>();
        ads = GetComponent<AdvertismentScript>();
        purchaser = GetComponent<MyPurchaser>();
        loader = GetComponent<LoaderManager>();
        path = GetComponent<PathWays>();
    }

    private void DoSomeStuff()
    {
        // Runs once: the flag defaults to 1 and is cleared at once, and the single saved file
        // Col_3/0.png is deleted if present.
        if (PlayerPrefs.GetInt("IsFirstUpdatedRun", 1) == 1)
        {
            PlayerPrefs.SetInt("IsFirstUpdatedRun", 0);
            string curPath = Application.persistentDataPath + "/SavedImages/Col_3/0.png";
            if (System.IO.File.Exists(curPath))
            {
                System.IO.File.Delete(curPath);
            } 
        }


        // ENTRANCE_COUNT rises by one per launch and stops at 3.
        if (PlayerPrefs.GetInt("ENTRANCE_COUNT", 0) < 3)
            PlayerPrefs.SetInt("ENTRANCE_COUNT", PlayerPrefs.GetInt("ENTRANCE_COUNT", 0)+1);
        ShowNotification();
    }

    private void ShowNotification()
    {
        // First run only: the target is 18:00 on the next day, saved as text in the current
        // culture and read back later with DateTime.Parse.
        if(!PlayerPrefs.HasKey("NOTIFICATION_DATE"))
        {
            DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0);
            now = now.AddDays(1);
            PlayerPrefs.SetString("NOTIFICATION_DATE", now.ToString());
        }

        if (PlayerPrefs.GetInt("WAS_NOTIFICATION_SHOWN", 0) == 0)
        {
            // Once the stored time has passed, the reminder is marked as shown and is never
            // scheduled again.
            if (DateTime.Parse(PlayerPrefs.GetString("NOTIFICATION_DATE")).Subtract(DateTime.Now).TotalSeconds <= 0)
            {
                PlayerPrefs.SetInt("WAS_NOTIFICATION_SHOWN", 1);
            }
            else
            {
                // Otherwise any pending notification is cancelled and a new one is set for 18:00
                // tomorrow; launching at 10:00 gives a delay of 32 hours, or 115200000 ms.
                if (PlayerPrefs.HasKey("NOTIFICATION_ID"))
                {
                    Notifyer.CancelNotify(PlayerPrefs.GetString("NOTIFICATION_ID"));
                }

                DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0);
                now = now.AddDays(1);
                PlayerPrefs.SetString("NOTIFICATION_DATE", now.ToString());


                string id = Notifyer.NotifyMe((long)now.Subtract(System.DateTime.Now).TotalMilliseconds, "love", "FB8195",
                    SunCubeStudio.Localization.LocalizationService.Instance.GetTextByKey("notification_title"),
                    SunCubeStudio.Localization.LocalizationService.Instance.GetTextByKey("notification_text"));
                // A null ID clears both keys, so the next launch computes a new date and tries
                // again.
                if (id != null)
                {
                    PlayerPrefs.SetString("NOTIFICATION_ID", id);
                }
                else
                {
                    PlayerPrefs.DeleteKey("NOTIFICATION_ID");
                    PlayerPrefs.DeleteKey("NOTIFICATION_DATE");
                }
            }
        }
    }

    /// <summary>
    /// For each listed image, a full-size file named N_.png takes precedence over a half-size
    /// N.png. Each converted file is deleted, and the folder is removed once no files remain in it.
    /// </summary>
    public void ConvertCollection(AssetBundle assetBundle, int collectionID)
    {
        if (System.IO.Directory.Exists(Application.persistentDataPath + "/SavedImages/Col_" + collectionID))
        {
            for (int i = 0; i < imagesOrder[collectionID].Length; i++)
            {
                if (System.IO.File.Exists(Application.persistentDataPath + "/SavedImages/Col_" + collectionID + "/" + (imagesOrder[collectionID][i] - 1) + "_.png"))
                {
                    ConvertImage(assetBundle, collectionID, imagesOrder[collectionID][i] - 1);
                }
                else if (System.IO.File.Exists(Application.persistentDataPath + "/SavedImages/Col_" + collectionID + "/" + (imagesOrder[collectionID][i] - 1) + ".png"))
                {
                    ConvertImage(assetBundle, collectionID, imagesOrder[collectionID][i] - 1, true);
                }
            }

            if (System.IO.Directory.GetFiles(Application.persistentDataPath + "/SavedImages/Col_" + collectionID).Length == 0)
                System.IO.Directory.Delete(Application.persistentDataPath + "/SavedImages/Col_" + collectionID);
        }
    }

    private void ConvertImage(AssetBundle assetBundle, int collectionID, int imageID, bool isHalfed = false)
    {
        // Reads one saved PNG, recovers one color per SVG layer from the anchor points, and writes
        // the colors to Collection{ID}/{imageID}.clrs.
        string filePath = Application.persistentDataPath + "/SavedImages/Col_" + collectionID + "/" + imageID;
        if (isHalfed)
            filePath += ".png";
        else
            filePath += "_.png";

        string pathForWrite = Application.persistentDataPath + "/SavedImages/Collection" + collectionID;
        if (!System.IO.Directory.Exists(pathForWrite))
            System.IO.Directory.CreateDirectory(pathForWrite);

        byte[] val = System.IO.File.ReadAllBytes(filePath);

        byte[] sizeBytes = new byte[8];

        // Bytes 16 to 23 of a PNG are the IHDR width and height, each a 4-byte big-endian integer.
        for (int i = 16; i < 24; i++)
            sizeBytes[i - 16] = val[i];

        int width = 0;
        int height = 0;

        // Each step shifts in the next byte, so width bytes 00 00 04 00 give 1024.
        for(int i = 0; i <= 3; i++)
        {
            width = sizeBytes[i] | (width << 8);
            height = sizeBytes[i + 4] | (height << 8);
        }

        Texture2D _readWriteableTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        // LoadImage decodes the PNG into the texture and resizes it to the image's own dimensions.
        ImageConversion.LoadImage(_readWriteableTexture, val);

        SVGImporter.SVGAsset[] imgs = assetBundle.LoadAllAssets<SVGImporter.SVGAsset>();

        // imageID indexes the assets in the order LoadAllAssets returns them.
        SVGImporter.SVGAsset img = imgs[imageID];

        // Layers that get no colored anchor stay white.
        Color[] meshColors = new Color[img.layers.Length];

        for (int i = 0; i < meshColors.Length; i++)
        {
            meshColors[i] = Color.white;
        }

        string coords = Resources.Load<TextAsset>("Anchors/" + collectionID + "/" + imageID).text;

        // Anchors are written as "x,y" pairs separated by ';'; the loop skips the element after
        // the final ';'.
        string[] lines = coords.Split(';');

        for(int i = 0; i < lines.Length - 1; i++)
        {
            string[] components = lines[i].Split(',');


            IntVector2 xy = new IntVector2(int.Parse(components[0]), int.Parse(components[1]));

            Color pixel;

            // For half-size files the anchor coordinates are halved with integer division, so
            // anchor 301,200 samples pixel 150,100.
            if (isHalfed)
                pixel = _readWriteableTexture.GetPixel(xy.x / 2, xy.y / 2);
            else
                pixel= _readWriteableTexture.GetPixel(xy.x, xy.y);

            // Pure black pixels are ignored, leaving that layer's color unchanged.
            if(pixel.r != 0 || pixel.g != 0 || pixel.b != 0)
            {
                // Maps pixel coordinates to SVG units centred on the canvas: with a canvas width
                // of 10, x = 600 becomes (600 - 500) / 100 = 1.
                Vector2 curPoint = new Vector2((xy.x - img.canvasRectangle.width * 50) / 100, ((xy.y - img.canvasRectangle.height * 50) / 100));
                int highestPoint = GetHighestLayerAtPoint(img.layers, curPoint);

                // -1 means no layer contains the point, so nothing is colored.
                if (highestPoint >= 0)
                {
                    meshColors[highestPoint] = pixel;
                }
            }
        }


        // When the first shape of the top layer has positive depth, that layer gets a fixed light
        // color whatever was sampled for it.
        if(img.layers[img.layers.Length - 1].shapes[0].depth > 0)
        {
            meshColors[img.layers.Length - 1] = new Color32 (240, 237, 244, 255);
        }

        // File layout: the int 1, then r, g, b bytes for every layer in index order;
        // FileMode.Create overwrites any existing file.
        using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(System.IO.File.Open(pathForWrite + "/" + imageID + ".clrs", System.IO.FileMode.Create)))
        {
            writer.Write(1);
            for(int i = 0; i < meshColors.Length; i++)
            {
                Color32 wr = meshColors[i];
                writer.Write(wr.r);
                writer.Write(wr.g);
                writer.Write(wr.b);
            }
        }

        // The source PNG is removed only after the .clrs file is written, and the texture is
        // destroyed to free its memory.
        System.IO.File.Delete(filePath);
        Destroy(_readWriteableTexture);
    }

    /// <summary>
    /// This method finds the highest index layer at clicked point.
    /// </summary>
    /// <returns>The highest layer at the mouse position.</returns>
    /// <param name="layers">SVG layers</param>
    /// <param name="mousePosition">Mouse position</param>
    public int GetHighestLayerAtPoint(SVGImporter.SVGLayer[] layers, Vector2 mousePosition)
    {
        // Stays -1 when layers is null. Otherwise the scan goes from the top layer down, stops at
        // the first index with a shape containing the point, and ends at -1 after passing index 0.
        int idx = -1;
        if (layers != null)
        {
            int len = layers.Length;
            bool foundShape = false;
            idx = len - 1;
            while (idx >= 0)
            {
                int cnt = layers[idx].shapes.Length;
                //Top layer index is layers.Length - 1;
                for (int i = 0; i < cnt; i++)
                {
                    if (InsideShape(layers[idx].shapes[i], mousePosition))
                    {
                        foundShape = true;
                        break;
                    }
                }
                if (foundShape)
                    break;
                idx--;
            }
        }
        return idx;
    }

    /// <summary>
    /// Determines if a 2D point is inside the shape or not.
    /// </summary>
    /// <returns>True if the point is inside the shape; otherwise, false.</returns>
    /// <param name="shape">SVG Shape</param>
    /// <param name="position">XY Position</param>
    public bool InsideShape(SVGImporter.SVGShape shape, Vector2 position)
    {
        // The bounds test rejects distant points before each triangle is checked, taking three
        // indices at a time.
        if (shape.bounds.Contains(position))
        {
            for (int i = 0; i < shape.triangles.Length; i += 3)
            {
                if (PointInTriangle(position, shape.vertices[shape.triangles[i]], shape.vertices[shape.triangles[i + 1]], shape.vertices[shape.triangles[i + 2]]))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool PointInTriangle(Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3)
    {
        // A triangle collapsed to one point contains only that exact point.
        if (v1 == v2 && v1 == v3)
            return pt == v1;
        bool b1, b2, b3;

        // The point is inside when all three edge signs agree; a point exactly on an edge gives
        // zero, which counts as non-negative.
        b1 = Sign(pt, v1, v2) < 0.0f;
        b2 = Sign(pt, v2, v3) < 0.0f;
        b3 = Sign(pt, v3, v1) < 0.0f;

        return ((b1 == b2) && (b2 == b3));
    }

    public float Sign(Vector2 p1, Vector2 p2, Vector2 p3)
    {
        // Twice the signed area of triangle p1, p2, p3; its sign tells which side of the line
        // through p3 and p2 the point p1 lies on.
        return (p1.x - p3.x) * (p2.y - p3.y) - (p2.x - p3.x) * (p1.y - p3.y);
    }
}
