/*
 * Keeps a row-major grid of ushort color ids, width times height, in which 0 means none.
 * linkedColorsList keeps id n at index n-1, and each entry links to an earlier id. Reusing an id
 * that already exists truncates the history: every pixel with that id or a higher one is cleared,
 * the later entries are dropped, and the entry is overwritten. For example, with 5 entries and
 * currentColor 3, ids 3 to 5 become 0 and the list shrinks to 3.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageMap
{
    public ushort[] colorsMap;
    public List<LinkedColors> linkedColorsList;
    private int width;
    private int height;

    public ImageMap(int width, int height)
    {
        this.width = width;
        this.height = height;

        colorsMap = new ushort[width * height];

        for(int i = 0; i < colorsMap.Length; ++i)
        {
            colorsMap[i] = 0;
        }

        linkedColorsList = new List<LinkedColors>();
    }

    public void AddColorToMap(Color32 clr, ushort currentColor, ushort prevColor = 0)
    {
        if (linkedColorsList.Count >= currentColor)
        {
            int k = 0;
            int y = 0;

            for (; y < height; ++y)
            {
                int x = 0;
                while (x < width)
                {
                    ushort val = colorsMap[k];

                    if (val >= currentColor)
                    {
                        colorsMap[k] = 0;
                    }

                    ++x;
                    ++k;
                }
            }

            linkedColorsList.RemoveRange(currentColor, linkedColorsList.Count - currentColor);

            linkedColorsList[currentColor-1].color = clr;
            // A link to the same id or a later one is stored as 0, so an entry never points
            // forward.
            linkedColorsList[currentColor-1].previousColor = prevColor >= currentColor ? (ushort)0 : prevColor;
        }
        else
        {
            linkedColorsList.Add(new LinkedColors(clr, prevColor));
        }
    }

    public Color32 GetPreviousColor(ushort currentColor)
    {
        return linkedColorsList[linkedColorsList[currentColor - 1].previousColor].color;
    }
}
