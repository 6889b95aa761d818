/*
 * Switches this object's Toggle on when the pointer enters it, so hovering selects it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PalettesPanelController : MonoBehaviour, IPointerEnterHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponent<Toggle>().isOn = true;
    }
}
