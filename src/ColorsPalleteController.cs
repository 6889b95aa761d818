/*
 * Loads palette definitions from the "Palletes" JSON resource and shows the current palette with
 * localized previous, current and next names. Its colors are painted into the cells of
 * PalletePanel. Every fourth palette after index 0 stays locked until a "PalleteButton_"+name flag
 * is saved or the no-ads purchase is set; locked ones dim the panel and show BottomLockerImage.
 * Choosing a cell switches the instrument to flood fill and passes the cell's color to
 * ColorusController. Awake collects cells and row counts, and Start must then load the JSON before
 * any lock or name lookup. The chosen index is saved under "CURRENT_PALLETE".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SunCubeStudio.Localization;

public class ColorsPalleteController : MonoBehaviour {

	public RectTransform PalletePanel;
	public Text currentPalletName, prevPalleteName, nextPalleteName;
	public RectTransform PalletesScrollContent;
	public CanvasGroup BottomLockerImage;

	Toggle[] palleteCells;

	int palletesCount;

	[System.Serializable]
	public class Pallete{
		public string palleteName;
		/// <summary>
		/// SetNewPallet writes color i into cell i for every entry, so PalletePanel needs at least
		/// as many children as a palette has colors.
		/// </summary>
		public Color32[] palleteColors = new Color32[23];
	}

	[System.Serializable]
	public class AllPalletes{
		public List<Pallete> palList = new List<Pallete>();

	}

	protected static ColorsPalleteController _instance;
	AllPalletes allPalletes;
	int currentPallet;
	int palleteCount;

	int unlockedPalletesCount = 19;

	public static ColorsPalleteController Instance
	{
		get
		{  
			return _instance;  
		}
	}

	void Awake()
	{
		// The flag defaults to 1, so the key migration runs once on first launch and is then
		// switched off.
		if (PlayerPrefs.GetInt ("ShouldRepairPalletes", 1) == 1) {
			RepairPrevUnlockedPalletes ();
			PlayerPrefs.SetInt ("ShouldRepairPalletes", 0);
		}

		palleteCells = new Toggle[PalletePanel.childCount];

		for (int i = 0; i < palleteCells.Length; i++) {
			palleteCells [i] = PalletePanel.GetChild (i).GetComponent<Toggle> ();
		}

		_instance = this;

		// palletesCount counts scroll rows and is separate from palleteCount, which comes from the
		// JSON; RefreshLockedItems indexes palList with row indexes, so the JSON must hold at
		// least as many palettes as rows.
		palletesCount = PalletesScrollContent.childCount;

	}

	void Start(){

		string allPalletesJSON = Resources.Load<TextAsset> ("Palletes").text;
		allPalletes = JsonUtility.FromJson <AllPalletes>(allPalletesJSON);
		palleteCount = allPalletes.palList.Count;
		currentPallet = PlayerPrefs.GetInt ("CURRENT_PALLETE", 0);

		RefreshLockedItems ();
		// RefreshLockedItems runs before SetNewPallet, so saved unlocks are applied before the
		// lock state of the restored palette is set.
		SetNewPallet (currentPallet);
		OnPalleteCellClick ();
		FillPalleteList ();
	}

	/// <summary>
	/// Deactivating and reactivating each name text in the same call fires its OnDisable and
	/// OnEnable callbacks.
	/// </summary>
	public void SetCurrentPanel()
	{
		prevPalleteName.gameObject.SetActive (false);
		prevPalleteName.gameObject.SetActive (true);
		currentPalletName.gameObject.SetActive (false);
		currentPalletName.gameObject.SetActive (true);
		nextPalleteName.gameObject.SetActive (false);
		nextPalleteName.gameObject.SetActive (true);
	}

	public void SetNewPallet(int palletNum)
	{
		// Names wrap around: with 20 palettes, index 0 shows palette 19 as previous, and index 19
		// shows (19+1)%20 = 0 as next.
		if (palletNum > 0) {
			prevPalleteName.text = LocalizationService.Instance.GetTextByKey (allPalletes.palList [palletNum - 1].palleteName);
		} else {
			prevPalleteName.text = LocalizationService.Instance.GetTextByKey (allPalletes.palList [palleteCount - 1].palleteName);
		}

		currentPalletName.text = LocalizationService.Instance.GetTextByKey (allPalletes.palList [palletNum%palleteCount].palleteName);

		nextPalleteName.text = LocalizationService.Instance.GetTextByKey (allPalletes.palList [(palletNum + 1) % palleteCount].palleteName);

		// Colors are read from palList[palletNum] without a modulo, so palletNum must be below
		// palleteCount.
		for (int i = 0; i < allPalletes.palList[palletNum].palleteColors.Length; i++) {

			palleteCells [i].GetComponentInChildren<Image>().color = allPalletes.palList[palletNum].palleteColors[i];
		}

		// Only indexes 4, 8, 12 and so on can be locked: 5 gives 5%4 = 1 and is open, while 8
		// stays locked unless its flag or no-ads is set. Locking halves the panel alpha, stops its
		// clicks and shows the locker image.
		if (palletNum % 4 != 0 || palletNum == 0 || PlayerPrefs.GetInt("PalleteButton_"+allPalletes.palList[palletNum].palleteName, 0) == 1  || GameController.Instance.ads.isNoADSPurchased)  {
			OnPalleteCellClick ();
			PalletePanel.GetComponent<CanvasGroup> ().alpha = 1;
			PalletePanel.GetComponent<CanvasGroup> ().blocksRaycasts = true;
			BottomLockerImage.alpha = 0;
			BottomLockerImage.blocksRaycasts = false;
		} else  {
			PalletePanel.GetComponent<CanvasGroup> ().alpha = 0.5f;
			PalletePanel.GetComponent<CanvasGroup> ().blocksRaycasts = false;
			BottomLockerImage.alpha = 1;
			BottomLockerImage.blocksRaycasts = true;
		}

		// This also runs on the locked branch, so the instrument and active color still update
		// from whichever cell is on.
		OnPalleteCellClick ();
		currentPallet = palletNum;
		PlayerPrefs.SetInt ("CURRENT_PALLETE", palletNum);
	}

	public void OnNextPalleteButtonClick(){
		currentPallet = (currentPallet + 1) % palleteCount;
		SetNewPallet (currentPallet);
	}

	public void OnPrevPalleteButtonClick(){
		if (currentPallet > 0) {
			currentPallet--;
		} else {
			currentPallet = palleteCount - 1;
		}
		SetNewPallet (currentPallet);
	}

	public void OnPalleteCellClick(){
		GameController.Instance.cc.SetCurrentInstrument (InstrumentsList.Instrument.FloodFill); 

		var clr = GetActivePalleteColor ();

		ColorusController.Instance.SetActiveColor (clr);
	}

	/// <summary>
	/// Returns the color of the first toggled-on cell; when none is on, the current active color is
	/// kept.
	/// </summary>
	Color GetActivePalleteColor (){
		
		for (int i = 0; i < palleteCells.Length; i++) {

			if (palleteCells[i].isOn) {
				return palleteCells[i].GetComponentInChildren<Image> ().color; 
			}

		}
		return ColorusController.Instance.activeColor;
	}
		


	/// <summary>
	/// Each scroll row holds a name Text as child 0 and swatch images under child 1; swatch j takes
	/// palette color j.
	/// </summary>
	void FillPalleteList ()
	{
		for (int i = 0; i < PalletesScrollContent.childCount; i++) {

			PalletesScrollContent.GetChild (i).GetChild (0).GetComponent<Text> ().text = LocalizationService.Instance.GetTextByKey (allPalletes.palList [i].palleteName);

			var holder = PalletesScrollContent.GetChild (i).GetChild (1);
			for (int j = 0; j < holder.childCount; j++) {
				holder.GetChild (j).GetComponent<Image> ().color = allPalletes.palList [i].palleteColors [j];
			}

		}
	}
	public void OnPalleteImageClick(int palleteID){

		// Uses the same lock rule as SetNewPallet. An open palette is applied and the list is
		// closed through the PalleteListUIScript three parents up; a locked one requests a
		// rewarded video keyed by its name, or does nothing if none is loaded.
		if (palleteID % 4 != 0 || palleteID == 0 || PlayerPrefs.GetInt("PalleteButton_"+allPalletes.palList[palleteID].palleteName, 0) == 1  || GameController.Instance.ads.isNoADSPurchased)  {
			SetNewPallet (palleteID);
			PalletesScrollContent.parent.parent.parent.GetComponent<PalleteListUIScript> ().DisactivatePalleteList ();
		} else if (GameController.Instance.ads.isRewardedVideoLoaded ()) {
			GameController.Instance.ads.ShowRewardedVideo ("PalleteButton_" +allPalletes.palList[palleteID].palleteName, UnlockType.Palette);
		}

	}

	/// <summary>
	/// Moves saved keys "PalleteButton"+i for i from 15 to 18 to "PalleteButton_pal"+i set to 1,
	/// then deletes the old key.
	/// </summary>
	void RepairPrevUnlockedPalletes(){
		for (int i = 15; i <= 18; i++) {
			if (PlayerPrefs.HasKey ("PalleteButton" + i.ToString())) {

				PlayerPrefs.DeleteKey ("PalleteButton" + i.ToString());
				PlayerPrefs.SetInt ("PalleteButton_pal" + i.ToString() ,1);
			}
		}
	}
	public void UnlockCurrentPallete(){
		if (GameController.Instance.ads.isRewardedVideoLoaded ()) {
			GameController.Instance.ads.ShowRewardedVideo ("PalleteButton_" +allPalletes.palList[currentPallet].palleteName, UnlockType.Palette);
		}
	}
	public void RefreshLockedItems(){
		// Starts at 4 and steps by 4 to match the lock rule; index 0 is never locked.
		for (int i = 4; i < palletesCount; i+=4) {
			if (PlayerPrefs.GetInt ("PalleteButton_"+allPalletes.palList[i].palleteName, 0) == 1  || GameController.Instance.ads.isNoADSPurchased) {
				UnlockPallete (i);
			} 
		}
	}
	/// <summary>
	/// Shows the row at full alpha and hides its child 2. It also unlocks the bottom panel
	/// whichever palette it currently shows.
	/// </summary>
	public void UnlockPallete(int palleteID){
		var pallete = PalletesScrollContent.GetChild (palleteID);
		pallete.GetComponent<CanvasGroup> ().alpha = 1;
		pallete.GetChild (2).GetComponent<CanvasGroup>().alpha = 0;
		PalletePanel.GetComponent<CanvasGroup> ().alpha = 1;
		PalletePanel.GetComponent<CanvasGroup> ().blocksRaycasts = true;
		BottomLockerImage.alpha = 0;
		BottomLockerImage.blocksRaycasts = false;
		OnPalleteCellClick ();
	}
}
