/*
 * Shows and hides the palette list. Hiding through DisactivatePalleteList waits 0.1 seconds in a
 * coroutine, while ExitPaletteList hides at once and asks cpc to set its current panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PalleteListUIScript : MonoBehaviour
{
    public ColorsPalleteController cpc;

    public void ActivatePalleteList()
    {
        gameObject.SetActive(true);
    }

    public void DisactivatePalleteList()
    {
        StartCoroutine(DisactiveCo());
    }

    private IEnumerator DisactiveCo()
    {
        yield return new WaitForSeconds(0.1f);

        gameObject.SetActive(false);
    }

    public void ExitPaletteList()
    {
        gameObject.SetActive(false);

        cpc.SetCurrentPanel();
    }
}
