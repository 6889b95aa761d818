/*
 * Each texture toggle takes its texture index from its parent's name. On start it selects itself
 * if it matches the stored texture. Turning it on grows its background and applies the texture
 * through ShareController, and turning it off shrinks it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class TexturesToggleController : MonoBehaviour
{
	public ShareController sc;
	
	private Toggle toggle;
	private RectTransform toggleBack;
	
	private Vector2 largeSize = new Vector2(195f, 195f);
	private Vector2 smallSize = new Vector2(170f, 170f);
	
	private void Awake()
	{
		toggle = GetComponent<Toggle>();
		toggleBack = transform.GetChild(0).GetComponent<RectTransform>();

		// The parent's name must be a plain integer, or int.Parse throws. A missing stored texture
		// counts as 0.
		if(int.Parse(toggle.transform.parent.name) == PlayerPrefs.GetInt("CURRENT_TEXTURE", 0))
		{
			toggle.isOn = true;
			OnTextureToggleValueChange();

			toggleBack.DOSizeDelta(largeSize, 0.5f).SetEase(Ease.OutBack);
		}
	} 
	
	public void OnTextureToggleValueChange()
	{
		if(toggle.isOn)
		{
			toggleBack.DOSizeDelta(largeSize, 0.5f).SetEase(Ease.OutBack);
			sc.SetTexture(int.Parse(toggle.transform.parent.name));
		}
		else
		{
			// Stops a grow tween that may still be running before shrinking, so the two sizes do
			// not fight.
			DOTween.Kill(toggleBack);
			toggleBack.DOSizeDelta(smallSize, 0.5f).SetEase(Ease.OutBack);
		}	
	}
}
