/*
 * Drives a sprite material's _FillValue from a touch point: Awake resets it to 0, and
 * StartColoring tweens it upward over 0.75 seconds.
 */
using DG.Tweening;
using UnityEngine;

public class RadialFillingScript: MonoBehaviour
{
    public SpriteRenderer radialLayerSR { get; set; }

    private Material mat;

    public int width { get; set; }
    public int height { get; set; }

    void Awake()
    {
        radialLayerSR = GetComponent<SpriteRenderer>();

        mat = radialLayerSR.material;

        RestartFilling();
    }

    public void StartColoring(int touchPosX, int touchPosY)
    {
        // This works out to (touchPosX/width, touchPosY/height). For example, width 200 and x 50
        // give 0.25.
        Vector2 offset = Vector2.one - new Vector2((width - touchPosX) / (1.0f * width), (height - touchPosY) / (1.0f * height));

        // The tween goes further the farther the touch is from the center. An offset of (0.25,
        // 0.9) gives 0.75 + 0.4 = 1.15.
        float tMax = 0.75f + Mathf.Max(Mathf.Abs(offset.x - 0.5f), Mathf.Abs(offset.y - 0.5f));

        mat.mainTextureOffset = offset;

        mat.DOFloat(tMax, "_FillValue", 0.75f).SetEase(Ease.InQuart);
    }
    
    public void RestartFilling()
    {
        DOTween.Kill(mat);

        mat.SetFloat("_FillValue", 0.0f);
    }
}
