/*
 * Pairs a background texture with its tiling factor, which defaults to 1.
 */
using UnityEngine;

[System.Serializable]
public class BackTexture
{
	public Texture2D tex;
	public float tileCoef = 1f;
}
