/*
 * SVG modifier that repaints layers with one stored color per layer index. InitModifier copies the
 * starting colors, and each render pass fills every shape of layer i with meshColors[i].
 */
using UnityEngine;

public class ColorsModifier : SVGImporter.SVGModifier
{
	public Color[] meshColors;

	public void InitModifier(Color[] startColors)
	{
		// Copies the caller's array instead of keeping it, so later edits to meshColors leave the
		// source untouched.
		meshColors = new Color[startColors.Length];
		startColors.CopyTo(meshColors, 0);
	}

	protected override void PrepareForRendering(SVGImporter.SVGLayer[] layers, SVGImporter.SVGAsset svgAsset, bool force)
	{
		if (layers == null)
			return;
		int len = layers.Length;
		if (!useSelection)
		{
			for (int i = 0; i < len; i++)
			{
				if (layers[i].shapes == null)
					continue;
				int cnt = layers[i].shapes.Length;
				for (int j = 0; j < cnt; j++)
					layers[i].shapes[j].fill.color = meshColors[i];
			}
		}
		else
		{
			for (int i = 0; i < len; i++)
			{
				if (layers[i].shapes == null)
					continue;
				// With useSelection on, only layer indices found in layerSelection are repainted;
				// the others keep their colors.
				if (!layerSelection.Contains(i))
					continue;
				int cnt = layers[i].shapes.Length;
				for (int j = 0; j < cnt; j++)
					layers[i].shapes[j].fill.color = meshColors[i];
			}
		}
	}
}
