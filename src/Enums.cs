/// <summary>
/// Kinds of content that can be unlocked (palette, texture, image), and three platform values.
/// </summary>
public enum UnlockType
{
	Palette,
	Texture,
	Image
}

public enum Platforms
{
	GooglePlay,
	IOS,
	Amazon
}
