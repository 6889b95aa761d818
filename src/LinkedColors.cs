/*
 * An ImageMap color entry; previousColor holds an earlier entry's id, 0 when none is given.
 */
using UnityEngine;

public class LinkedColors
{
    public Color32 color;
    public ushort previousColor;

    public LinkedColors(Color32 _color)
    {
        color = _color;
        previousColor = 0;
    }

    public LinkedColors(Color32 _color, ushort _prevColor)
    {
        color = _color;
        previousColor = _prevColor;
    }
}
