/*
 * Holds the state of the current coloring canvas: the loaded SVG asset, its size in world units
 * and in pixels, the active instrument and menu scroll values. SetNewImageProperties must run
 * before WorldToImageCoordinates, because canvasExtents and imageSize both come from it.
 * ColoringBookStruct compares its collections element by element.
 */
using UnityEngine;

[System.Serializable]
public struct ColoringBookStruct {
	public Collection[] collectionsArray;

	public override bool Equals(object obj)
    {
        // Two structs are equal when their arrays have the same length and every pair matches by
        // Collection.Equals.
        if (obj == null || GetType() != obj.GetType()) return false;
		ColoringBookStruct objS = (ColoringBookStruct)obj;
		if( collectionsArray.Length != objS.collectionsArray.Length ) return false;
		for( int i = 0; i < collectionsArray.Length; i++){
			if(!collectionsArray[i].Equals(objS.collectionsArray[i])) return false;
		}
		return true;
    }
 
    public override int GetHashCode()
    {
        // Uses only the length, which agrees with Equals since equal structs have equal lengths.
        return collectionsArray.Length.GetHashCode();
    }
};

public class CanvasController : MonoBehaviour {

	public Vector2 canvasExtents { get; protected set; }
	public bool isContinue;

	public SVGImporter.SVGAsset asset;
	public InstrumentsList.Instrument currentInstrument { get; protected set; }

	[HideInInspector]
	public bool isCollectionMenuVisited;
	[HideInInspector]
	public float mainScrollPosition;
	[HideInInspector]
	public float collectionScrollPosition;
	[HideInInspector]
	public int prevCollectionID = -1;


	public Vector2 imageSize { get; private set; }
	public Color[] prevColors;

	[HideInInspector]
	public bool showRateusThisSession = true;

	void Awake(){
		// Flood fill is the default instrument.
		SetCurrentInstrument(InstrumentsList.Instrument.FloodFill);
	}

	void Start () {

	}

	public void SetNewImageProperties(SVGImporter.SVGAsset _asset, Color[] _prevColors = null){	
		asset = _asset;
		// Rounds each side to tenths and multiplies by 10, so pixel sizes are multiples of 10;
		// width 7.63 gives 76, then 760.
		imageSize = new Vector2( Mathf.RoundToInt(asset.canvasRectangle.width * 10f)*10, Mathf.RoundToInt(asset.canvasRectangle.height * 10f)*10 );
		prevColors = _prevColors;
		// Half sizes, as the canvas is centered on the origin.
		canvasExtents = new Vector2( asset.canvasRectangle.width/2f, asset.canvasRectangle.height/2f );
	}

	/// <summary>
	/// Shifts the point so the canvas's bottom-left corner is 0, then scales by pixels per world
	/// unit; with extents (5,5) and size (1000,1000), world (0,0) maps to (500,500).
	/// </summary>
	public IntVector2 WorldToImageCoordinates(Vector2 worldPos){
		worldPos = worldPos + canvasExtents;
		return new IntVector2( (int)(imageSize.x * worldPos.x / (2 * canvasExtents.x)), (int)(imageSize.y * worldPos.y / (2 * canvasExtents.y)) );
	}

	public void SetCurrentInstrument(InstrumentsList.Instrument instrument){
		currentInstrument = instrument;
	}

}
