/*
 * Reports a click with this object's sibling index, so its position among siblings tells which
 * palette was chosen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PalleteListClickListener : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        ColorsPalleteController.Instance.OnPalleteImageClick(transform.GetSiblingIndex());
    }
}
