/*
 * Animates the eyedropper toggle. Awake expects child 0 to be the check mark, child 1 the color
 * swatch and child 2 the background. Turning the toggle on selects the PipetEmpty tool and grows
 * all three to 100 over 0.25 seconds. Turning it off shrinks them to 85 over 0.1 seconds. Either
 * way the swatch becomes transparent at once and stays so until ChangeColorImage sets a picked
 * color and fades it in.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PipetController: MonoBehaviour
{
    private Toggle pipetToggle;
    private Image colorImage;
    private RectTransform checkMark;
    private RectTransform backGround;

    void Awake()
    {
        pipetToggle = GetComponent<Toggle>();

        colorImage = pipetToggle.transform.GetChild(1).GetComponent<Image>();
        checkMark = pipetToggle.transform.GetChild(0).GetComponent<RectTransform>();
        backGround = pipetToggle.transform.GetChild(2).GetComponent<RectTransform>();

        pipetToggle.isOn = false;
    }

    public void OnPipetToggleValueChange()
    {
        if (pipetToggle.isOn)
        {
            GameController.Instance.cc.SetCurrentInstrument(InstrumentsList.Instrument.PipetEmpty);       

            // Running size tweens are killed first, so that a quick on-off toggle does not leave
            // two tweens fighting over the same size.
            DOTween.Kill(checkMark);
            DOTween.Kill(backGround);
            DOTween.Kill(colorImage.GetComponent<RectTransform>());

            checkMark.DOSizeDelta(new Vector2(100, 100), 0.25f);
            backGround.DOSizeDelta(new Vector2(100, 100), 0.25f);
            colorImage.GetComponent<RectTransform>().DOSizeDelta(new Vector2(100, 100), 0.25f);
        }
        else 
        {
            DOTween.Kill(checkMark);
            DOTween.Kill(backGround);
            DOTween.Kill(colorImage.GetComponent<RectTransform>());

            checkMark.DOSizeDelta(new Vector2(85, 85), 0.1f);
            backGround.DOSizeDelta(new Vector2(85, 85), 0.1f);
            colorImage.GetComponent<RectTransform>().DOSizeDelta(new Vector2(85, 85), 0.1f);
        }

        // A duration of 0 makes the swatch transparent at once, both when turning on and when
        // turning off.
        colorImage.DOFade(0, 0);
    }

    public void ChangeColorImage(Color32 _color)
    {
        colorImage.color = _color;

        // Any fade still running is killed so it cannot override the new fade-in to full opacity.
        DOTween.Kill(colorImage);

        colorImage.DOFade(1, 0.25f);
    }
}
