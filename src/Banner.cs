/*
 * Holds one banner's sprite and its URL as a serializable entry.
 */
using UnityEngine;

[System.Serializable]
public class Banner
{
	public Sprite bannerSprite;
	public string bannerURL;
}
