/*
 * Reuses RadialFilling instances as a last-in, first-out stack of inactive objects. GetObject
 * reactivates the newest returned one, or else instantiates the prefab under this transform and
 * sets its Pool so it can return itself. AddObject deactivates the instance and stacks it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public RadialFilling prefab;

    private List<RadialFilling> availableOFillings = new List<RadialFilling>();

    public RadialFilling GetObject()
    {
        RadialFilling instance;

        int lastAvailableOFillingIndex = availableOFillings.Count - 1;

        if (lastAvailableOFillingIndex >= 0)
        {
            instance = availableOFillings[lastAvailableOFillingIndex];

            availableOFillings.RemoveAt(lastAvailableOFillingIndex);

            instance.gameObject.SetActive(true);
        }
        else
        {
            instance = Instantiate(prefab);

            instance.transform.SetParent(transform, false);

            instance.Pool = this;
        }
        
        return instance;
    }

    public void AddObject(RadialFilling o)
    {
        o.gameObject.SetActive(false);

        availableOFillings.Add(o);
    }
}
