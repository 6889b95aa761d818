/*
 * Shows a localized TextMesh label in a fixed dark grey and draws it one sorting step above the
 * linked renderer, so it always sits on top of it.
 */
using UnityEngine;
using SunCubeStudio.Localization;


public class ShareTextController : MonoBehaviour 
{
	public Renderer renderer;
	public string textKey;
	
	private void Awake ()
	{
		GetComponent<TextMesh>().color = new Color32(28,29,30,255);
		GetComponent<TextMesh>().text = LocalizationService.Instance.GetTextByKey(textKey);
		GetComponent<MeshRenderer>().sortingOrder = renderer.sortingOrder + 1;
	}
}
