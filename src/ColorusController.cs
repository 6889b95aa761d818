/*
 * Runs one coloring session of an SVG picture in which each layer has one fill color held in
 * ColorsModifier.meshColors. Awake builds the save path from the current collection and image
 * numbers, then starts the session with the GameController asset and, when continuing, the earlier
 * colors. A tap is hit-tested against the layers from last to first, with triangle tests. A fill
 * then records the move in a ColorsList for undo and redo and plays a pooled radial animation. The
 * colors are written as RGB bytes to a .clrs file every tenth fill, on pause and when leaving the
 * scene.
 */
using DG.Tweening;
using System.IO;
using UnityEngine;

public class ColorusController: MonoBehaviour
{
    public Material TextureMaterial;
    public Camera virtualCamera;
    public PipetController pc;
    public ObjectPool radialPool;
    public TextureBackground tb;
    private bool isColored = false;

    /// <summary>
    /// Set in Awake, so the most recently woken controller is the one Instance returns.
    /// </summary>
    protected static ColorusController _instance;

    private Texture2D backTex;
    private Texture2D fillingTex;
    private SpriteRenderer backSR;
    private SVGImporter.SVGAsset svgAsset;

    public bool wasShared { get; set; }

    public static ColorusController Instance { get { return _instance; } }

    private ColorsModifier cm;
    
    public int backgroundLayer { get; private set; }

    private int texWidth;
    private int texHeight;

    private ColorsList track = new ColorsList();
    public Color32 activeColor;

    private string anchors = string.Empty;

    private int movesCount = 0;
    private int floodfillsCount = 0;

    /// <summary>
    /// Layer colors at the start of the session; undo falls back to these when a layer has no
    /// earlier move.
    /// </summary>
    private Color[] startColors;

    private string path;

    void Awake()
    {
        _instance = this;

        // Awake creates the collection folder here, so SaveTexture and SaveAnchors can open files
        // in it without checking.
        path = Application.persistentDataPath + "/SavedImages/Collection" + PlayerPrefs.GetInt("CURRENT_COLLECTION");

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        path += "/" + PlayerPrefs.GetInt("CURRENT_IMAGE") + ".clrs";

        backSR = transform.GetChild(0).GetComponent<SpriteRenderer>();

        wasShared = false;

        StartColoring(GameController.Instance.cc.asset, GameController.Instance.cc.isContinue ? GameController.Instance.cc.prevColors: null);
    }

    void Start()
    {
        
    }

    public void StartColoring(SVGImporter.SVGAsset _asset, Color[] prevColors = null)
    {
        GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = _asset;
        svgAsset = _asset;
        cm = GetComponent<ColorsModifier>();

        // A new session paints every layer white, except for a light tint on the background layer.
        if(prevColors == null) {
            startColors = new Color[svgAsset.layers.Length];
            
            for(int i = 0;i < startColors.Length; ++i) {
                startColors[i] = Color.white;
            }

            // The same depth test below sets backgroundLayer, so the two must stay in step.
            if(svgAsset.layers[svgAsset.layers.Length - 1].shapes[0].depth > 0) {
                startColors[svgAsset.layers.Length - 1] = new Color32(240, 237, 244, 255);
            }
        }
        else {
            // The array is used directly, not copied, so ColorsModifier and undo share the
            // caller's array.
            startColors = prevColors;
        }

        cm.InitModifier(startColors);
        cm.enabled = true;

        GetComponent<SVGImporter.SVGRenderer>().UpdateRenderer();

        GetComponent<MeshRenderer>().sharedMaterial = TextureMaterial;

        GetComponent<ShareController>().RemoveTexture();

        texWidth = (int)GameController.Instance.cc.imageSize.x;
        texHeight = (int)GameController.Instance.cc.imageSize.y;

        // The backdrop texture is one twentieth of the image size, for example 100 by 75 for a
        // 2000 by 1500 image, drawn with point filtering at 5 pixels per unit.
        backTex = new Texture2D(texWidth / 20, texHeight / 20, TextureFormat.ARGB32, false);
        backTex.filterMode = FilterMode.Point;
        backTex.wrapMode = TextureWrapMode.Clamp;

        backSR.sprite = Sprite.Create(backTex, new Rect(0, 0, backTex.width, backTex.height), new Vector2(0.5f, 0.5f), 5f);

        backSR.color = Color.black;

        if(svgAsset.layers[svgAsset.layers.Length - 1].shapes[0].depth > 0) {
            backgroundLayer = svgAsset.layers.Length - 1;

            tb.shape = svgAsset.layers[svgAsset.layers.Length - 1].shapes[0];

            tb.gameObject.SetActive(true);
        }
        else {
            // -1 means there is no background layer; TmpFunc checks this before it toggles tb.
            backgroundLayer = -1;
        }
    }

    public void doFloodFill(Vector2 position)
    {
        int layerIdx = GetHighestLayerAtPoint(svgAsset.layers, position);

        // A tap that would not change the layer's color records no move and plays no animation.
        if (layerIdx >= 0 && activeColor != cm.meshColors[layerIdx])
        {
            floodfillsCount++;

            RadialFilling newRadial = radialPool.GetObject();

            // The layer's old color has to reach the animation before meshColors is overwritten on
            // the next line.
            newRadial.CreateRadialFill(svgAsset.layers[layerIdx], position, cm.meshColors[layerIdx]);

            cm.meshColors[layerIdx] = activeColor;

            GetComponent<SVGImporter.SVGRenderer>().UpdateRenderer();

            track.AddMove(layerIdx, position, activeColor);

            // Saves on fills 10, 20, 30 and so on, counted across the whole session.
            if (floodfillsCount % 10 == 0)
            {
                SaveTexture();
            }
        }
    }

    public void SaveAnchors()
    {
        File.WriteAllText(Application.persistentDataPath + "/SavedImages/Collection" + PlayerPrefs.GetInt("CURRENT_COLLECTION") + "/" + PlayerPrefs.GetInt("CURRENT_IMAGE") + ".txt", anchors);
    }

    public void TmpFunc()
    {
        if(backgroundLayer >= 0) {
            tb.gameObject.SetActive(!tb.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Eyedropper: takes the color of the top layer under the point, shows it on the pipette and
    /// switches the tool to PipetFull.
    /// </summary>
    public void doDetermineColor(Vector2 position)
    {
        int layerIdx = GetHighestLayerAtPoint(svgAsset.layers, position);

        if (layerIdx >= 0)
        {
            activeColor = cm.meshColors[layerIdx];

            pc.ChangeColorImage(activeColor);

            GameController.Instance.cc.SetCurrentInstrument(InstrumentsList.Instrument.PipetFull);
        }
    }

    /// <summary>
    /// Walks from the last layer down, so later layers count as on top. If no shape contains the
    /// point, the loop runs out with layerIdx at -1, which is returned as "none".
    /// </summary>
    public int GetHighestLayerAtPoint(SVGImporter.SVGLayer[] layers, Vector2 mousePosition)
    {
        int layerIdx = -1;

        if (layers != null)
        {
            int count = layers.Length;

            bool is_inside = false;

            for (layerIdx = count - 1; layerIdx >= 0; --layerIdx)
            {
                SVGImporter.SVGLayer layer = layers[layerIdx];

                int shapeNum = layer.shapes.Length;

                for(int shapeIdx = 0; shapeIdx < shapeNum; ++shapeIdx)
                {
                    if (InsideShape(layers[layerIdx].shapes[shapeIdx], mousePosition))
                    {
                        is_inside = true;

                        break;
                    }
                }

                if (is_inside) 
                    break; 
            }
        }
        return layerIdx;
    }

    public bool InsideShape(SVGImporter.SVGShape shape, Vector2 position)
    {
        bool result = false;

        // The bounds test is a quick reject before the triangles are checked three indices at a
        // time.
        if (shape.bounds.Contains(position))
        {
            for (int t = 0; t < shape.triangles.Length; t += 3)
            {
                if (PointInTriangle(position, shape.vertices[shape.triangles[t]], shape.vertices[shape.triangles[t + 1]], shape.vertices[shape.triangles[t + 2]]))
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    public bool PointInTriangle(Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3)
    {
        // All three corners are one point here, so only an exact match counts.
        if (v1 == v2 && v1 == v3)
        {
            return pt == v1;
        }

        // The point is inside when it lies on the same side of all three edges. A Sign of exactly
        // 0 counts as "not negative", so a point on an edge is matched only if the other two
        // results are also not negative.
        bool b1 = Sign(pt, v1, v2) < 0.0f;
        bool b2 = Sign(pt, v2, v3) < 0.0f;
        bool b3 = Sign(pt, v3, v1) < 0.0f;

        return ((b1 == b2) && (b2 == b3));
    }

    public float Sign(Vector2 p1, Vector2 p2, Vector2 p3)
    {
        // This is the 2D cross product of p1-p3 and p2-p3. For p1=(0,0), p2=(1,0) and p3=(0,1) it
        // gives 0*(-1) - 1*(-1) = 1.
        return (p1.x - p3.x) * (p2.y - p3.y) - (p2.x - p3.x) * (p1.y - p3.y);
    }

    public void MakeUndo()
    {
        if (track.carretPos > 0)
        {
            // After the caret moves back, moves before it are still applied; the latest of them on
            // the same layer gives the color to restore.
            Move currentMove = track.DecreaseCarretPos();

            Color prevMoveColor = startColors[currentMove.layer];

            Move prevMove = null;

            for(int i = track.carretPos - 1; i >= 0; --i) {
                if(track.moves[i].layer == currentMove.layer) {
                    prevMove = track.moves[i];
                    break;
                }
            }

            if(prevMove != null) {
                prevMoveColor = prevMove.color;
            }

            RadialFilling newRadial = radialPool.GetObject();

            // The reverse animation is given the color being undone, before meshColors changes.
            newRadial.CreateRadialFill(svgAsset.layers[currentMove.layer], currentMove.tapPosition, cm.meshColors[currentMove.layer], true);

            cm.meshColors[currentMove.layer] = prevMoveColor;

            GetComponent<SVGImporter.SVGRenderer>().UpdateRenderer();
        }
    }

    /// <summary>
    /// Scans colorsMap in row-major order, where k = row*texWidth + column, and returns the first
    /// cell holding color, or null. With texWidth 4, k=6 gives x=2 and y=1.
    /// </summary>
    IntVector2 GetCoordinatesByMap(ImageMap map, int color)
    {
        IntVector2 coords = new IntVector2();

        int k = 0;
        int i = 0;

        for(; i < texHeight; ++i)
        {
            int j = 0;
            while (j < texWidth)
            {
                if (map.colorsMap[k] == color)
                {
                    coords.x = j;
                    coords.y = i;

                    return coords;
                }

                ++j;
                ++k;
            }
        }

        return null;
    }

    public void MakeRedo()
    {
        // Redo is allowed only while moves after the caret exist, so the caret never passes the
        // end of the list.
        if (track.moves.Count > track.carretPos)
        {
            Move currentMove = track.IncreaseCarretPos();

            RadialFilling newRadial = radialPool.GetObject();

            newRadial.CreateRadialFill(svgAsset.layers[currentMove.layer], currentMove.tapPosition, cm.meshColors[currentMove.layer]);

            cm.meshColors[currentMove.layer] = currentMove.color;

            GetComponent<SVGImporter.SVGRenderer>().UpdateRenderer();
        }
    }

    public void SetActiveColor(Color color)
    {
        activeColor = color;
    }

    public void SaveTexture()
    {
        using (BinaryWriter writer = new BinaryWriter(File.Open(path, FileMode.Create)))
        {
            // The file is a leading int followed by three bytes per layer; alpha is not stored.
            writer.Write(1);

            for (int i = 0; i < cm.meshColors.Length; ++i)
            {
                Color32 clr = cm.meshColors[i];

                writer.Write(clr.r);
                writer.Write(clr.g);
                writer.Write(clr.b);
            }
        }
    }

    public void LoadTexure()
    {
        using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
        {
            // The leading int is read past. The number of RGB triples read comes from
            // meshColors.Length, so the file must match the current layer count. Alpha is set to
            // 255.
            int arrSize = reader.ReadInt32();

            for (int i = 0; i < cm.meshColors.Length; ++i)
            {
                byte r = reader.ReadByte();
                byte g = reader.ReadByte();
                byte b = reader.ReadByte();

                cm.meshColors[i] = new Color32(r, g, b, 255);
            }
        }
    }

    private void OnDisable()
    {
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveTexture();
        }
    }

    public void LeaveThisScene()
    {
        SaveTexture();

        MyLoadingSceneManager.LoadScene("CollectionMenu");

        GameController.Instance.ads.ShowInterstitial();

        // Time.timeSinceLevelLoad reports how long this coloring scene was open.
        GameController.Instance.analytics.LogColoringEnd(PlayerPrefs.GetInt("CURRENT_COLLECTION"), PlayerPrefs.GetInt("CURRENT_IMAGE"), Time.timeSinceLevelLoad, wasShared);
    }

    void OnApplicationFocus(bool focus)
    {
        // An interstitial is requested every time the app regains focus.
        if (focus)
        {
            GameController.Instance.ads.ShowInterstitial();
        }
    }
}
