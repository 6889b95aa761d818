/*
 * Names the tools: flood fill, and an eyedropper that is either empty or holding a color.
 */
using UnityEngine;

public class InstrumentsList : MonoBehaviour
{
    public enum Instrument
    {
        FloodFill,
        PipetEmpty,
        PipetFull
    };
}
