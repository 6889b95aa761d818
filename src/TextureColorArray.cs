/*
 * Holds a pixel array with its size. The constructor throws unless the array length is width times
 * height, so 4 by 3 needs 12 colors. pixelRect is not set there.
 */
using UnityEngine;

public class TextureColorArray
{
    public int width;
    public int height;

    public Color32[] Colors;
    public Rect pixelRect;

    public TextureColorArray(int widht, int height, Color32[] colors)
    {
        if (colors.Length != widht * height)
        {
            throw new System.Exception("color size must be equal widht*height");
        }

        this.width = widht;
        this.height = height;
        this.Colors = colors;
    }
}
