/*
 * Handles pan, pinch zoom and taps on the coloring canvas with Lean Touch, for a screen treated as
 * 1920 units tall with top and bottom UI panels. Awake fits the camera so the whole canvas shows
 * between the panels, setting the largest orthographic size and a vertical offset that centers the
 * canvas in the free area. Each LateUpdate with a finger down scales the size by the pinch, clamps
 * it, then limits the camera position and the drag so the canvas stays in view. Taps are mapped
 * back into canvas space with the same offset and sent to the coloring controller by instrument.
 */
using UnityEngine;
using UnityEngine.Events;

using Lean.Touch;

public class TouchController : MonoBehaviour {

	public Camera Camera;

	public float topPanelHeightPx = 150.0f;
	public float botPanelHeightPx = 485.0f;
	private float topPanelHeight;
	private float botPanelHeight;


	private Vector3 tapPosition;
	private float Minimum = 0.4f;
	private float Maximum = 60.0f;
	
	private Vector3 workflowOffset;

	private float extCoeff;
	private float extention;
	private float xBound;
	private float yBound;

	private ColorusController CC;

	private CanvasController canvasController;

	[HideInInspector]
	public LeanFingerEvent OnFingerTap;
	[System.Serializable] public class LeanFingerEvent : UnityEvent<LeanFinger> {}

	private Transform CameraTransform;
	private Vector3 worldDelta;

	private float newOrthoSize;
	private float cameraAspect;

	private Vector3 CameraPosition;

	protected virtual void OnEnable()
	{
		LeanTouch.OnFingerTap += FingerTap;
	}

	protected virtual void OnDisable()
	{
		LeanTouch.OnFingerTap -= FingerTap;
	}

	void Awake(){
		CC = ColorusController.Instance;
		canvasController = GameController.Instance.cc;
		CameraTransform = Camera.transform;

		cameraAspect = Camera.aspect;


		if( GameController.Instance.ads.isNoADSPurchased ){
			// Without the ad banner the bottom panel is 170 units shorter.
			botPanelHeightPx -= 170f;
		}

		// Picks whichever dimension fits tighter; with panels of 150 and 485, 1285 of 1920 rows
		// stay free, so extents.y 5 gives Maximum 5*1920/1285, about 7.47.
		if((1920f - topPanelHeightPx - botPanelHeightPx) / canvasController.canvasExtents.y >= 1920f*cameraAspect / canvasController.canvasExtents.x){
			Maximum = canvasController.canvasExtents.x / cameraAspect;
		}else{
			Maximum = canvasController.canvasExtents.y * 1920f / (1920f - topPanelHeightPx - botPanelHeightPx);
		}

		Camera.orthographicSize = Maximum;
		
		// Lets the bounds widen while zooming in: 0 at Maximum, 0.1 world units at Minimum.
		extCoeff = 0.1f / (Maximum - Minimum);

		float offsetY = (botPanelHeightPx - topPanelHeightPx) * Maximum / 1920f;
		// Truncates the offset to two decimals.
		offsetY = ((int)(100*offsetY))/100f;


		workflowOffset = new Vector3(0f, offsetY, 0f);

		transform.position += workflowOffset;
		
		// Panel heights as fractions of the orthographic size, where 2 is the full view height.
		topPanelHeight = 2f* topPanelHeightPx / (1920f); 
		botPanelHeight = 2f* botPanelHeightPx / (1920f); 
	}

	protected virtual void LateUpdate()
	{
		if (LeanTouch.GetFingers(true).Count >= 1)
		{
			worldDelta = LeanGesture.GetWorldDelta(1.0f, Camera);

			newOrthoSize = Camera.orthographicSize;
			newOrthoSize *= LeanGesture.GetPinchRatio();

			newOrthoSize = Mathf.Clamp(newOrthoSize, Minimum, Maximum);
			Camera.orthographicSize = newOrthoSize;

			CameraPosition = CameraTransform.position;
			extention = (Maximum - newOrthoSize) * extCoeff;

			// How far the camera center can move before a canvas edge, plus the extension, meets
			// the view edge.
			xBound = canvasController.canvasExtents.x - newOrthoSize * cameraAspect + extention;
			yBound = canvasController.canvasExtents.y - newOrthoSize + extention;

			// x
			if( newOrthoSize * cameraAspect < canvasController.canvasExtents.x){
				if( CameraPosition.x > xBound){
					CameraPosition.x = xBound;
				}
				if( CameraTransform.position.x < -xBound){
					CameraPosition.x = -xBound;
				}
			}else{
				CameraPosition.x = 0;
			}

			// y
			if( (2-topPanelHeight-botPanelHeight) * newOrthoSize < 2*canvasController.canvasExtents.y){
				if( CameraPosition.y > yBound + topPanelHeight * newOrthoSize + workflowOffset.y){
					CameraPosition.y = yBound + topPanelHeight * newOrthoSize + workflowOffset.y;
				}
				if( CameraPosition.y < -yBound + workflowOffset.y - botPanelHeight * newOrthoSize){
					CameraPosition.y = workflowOffset.y - yBound - botPanelHeight * newOrthoSize;
				}
			}else{
				CameraPosition.y = 0;
			}


			

			// The drag is applied only if it keeps the camera inside the bound; subtracting it
			// moves the content with the finger.
			if( worldDelta.x < 0 ){
				if( CameraPosition.x - worldDelta.x < xBound){
					CameraPosition.x -= worldDelta.x;
				}
			}else if( worldDelta.x > 0 ){
				if( CameraPosition.x - worldDelta.x > -xBound){
					CameraPosition.x -= worldDelta.x;
				}
			}
			
			if( worldDelta.y < 0 ){
				if( CameraPosition.y - worldDelta.y < yBound + workflowOffset.y + topPanelHeight * newOrthoSize){
					CameraPosition.y -= worldDelta.y;
				}
			}else if( worldDelta.y >0 ){
				if( CameraPosition.y - worldDelta.y > -yBound - botPanelHeight * newOrthoSize + workflowOffset.y){
					CameraPosition.y -= worldDelta.y;
				}
			}

			CameraTransform.position = CameraPosition;

		}
	}

	private void FingerTap(LeanFinger finger)
	{

		// Only single-finger taps not over the GUI count.
		if (finger.IsOverGui == false && LeanTouch.GetFingers(false).Count == 1)
		{

			// Removing workflowOffset puts the tap in the canvas's centered coordinates.
			tapPosition = finger.GetWorldPosition(10.0f, Camera) - workflowOffset;

			// Taps outside the canvas are ignored.
			if(Mathf.Abs(tapPosition.x) < canvasController.canvasExtents.x){
				if(Mathf.Abs(tapPosition.y) < canvasController.canvasExtents.y){

					switch(canvasController.currentInstrument)
					{
					case InstrumentsList.Instrument.FloodFill:
						CC.doFloodFill( tapPosition );
						break;
					case InstrumentsList.Instrument.PipetEmpty:
						CC.doDetermineColor( tapPosition );
						break;
					// A full pipette fills just like flood fill.
					case InstrumentsList.Instrument.PipetFull:
						CC.doFloodFill( tapPosition );
						break;
					}
				}
			}
		}
	}


}
