/*
 * Drives a consented game through scripted commands that open the first picture of the first
 * collection, then checks the share flow. It covers the framed preview with captions, the OK
 * button appearing only after the slide-in, the saved PNG, the analytics event and the Android
 * send intent. It also checks that a texture unlocked by rewarded video stays selected on a later
 * run. Each test splits the output on "GameController\n" to get the tree dumps in the order the
 * "tree" commands ran.
 */
using System.IO;
using System.Linq;
using StbImageSharp;
using Xunit;

public class ShareTests
{
	/// <summary>
	/// Shared prefix for every test, with a wait after each click so each screen has loaded before
	/// the next click.
	/// </summary>
	static readonly string[] Open = { "wait 1", "click Content/0 OnButtonClick", "wait 1", "click ContentStorage/0 OnButtonClick", "wait 1" };

	[Fact]
	public void SharingFramesThePictureWritesTheImageAndStartsTheIntent()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			var output = game.Run(Open.Concat(new[] { "tap 810 1127", "click ColoringTemplate OnShareButtonClick", "wait 0.5", "tree", "wait 1", "tree",
				"click ColoringTemplate OnShareOKButtonClick", "key Escape", "wait 1", "tree", "key Escape", "wait 1" }).ToArray());

			// Skip(1) drops the text before the first dump, so trees[i] is the output of the i-th
			// "tree" command.
			var trees = output.Split("GameController\n").Skip(1).ToArray();
			Assert.Contains("Frame\n  share_caption_top text \"Coloured by me\"\n  share_caption_bottom text \"Coloring book\"", trees[0]);
			Assert.DoesNotContain("WorkPanel", trees[0]);
			Assert.DoesNotContain("ShareOK", trees[0]);
			// After 1.5 s the camera is zoomed out to 4.52 and shifted down to frame the picture.
			// After Escape it returns to 3.56 at the origin with the work panel back.
			Assert.Contains("Main Camera camera 4.52 at (0.00, -0.21)", trees[1]);
			Assert.Contains("    ShareOK\n", trees[1]);
			Assert.Contains("TextureBackground", trees[1]);
			Assert.Contains("Main Camera camera 3.56 at (0.00, 0.00)", trees[2]);
			Assert.Contains("WorkPanel", trees[2]);
			Assert.DoesNotContain("Frame", trees[2]);

			var info = ImageInfo.FromStream(File.OpenRead(game.PathOf("ShareImage.png")));
			// The written share image must be 354 by 400 pixels.
			Assert.Equal((354, 400), (info.Value.Width, info.Value.Height));
			Assert.Contains("answers: Custom SharedImage {Image =Collection 0, image 0, Texture=0}", output);
			Assert.Contains("android: started ACTION_SEND type image/png extras EXTRA_STREAM=getUriForFile; EXTRA_TEXT=Look what I have coloured!\nhttps://goo.gl/7243qb; EXTRA_SUBJECT=", output);
			Assert.Contains("android: android.support.v4.content.FileProvider.getUriForFile(currentActivity, com.belmeto.coloring.adult.fileProvider, java.io.File)", output);
			Assert.Matches("LevelEnd Collection 0, image 0 \\{score=[0-9.]+, success=True\\}", output);
		}
	}

	[Fact]
	public void AfterAQuickBackTheOkButtonWaitsForTheNewSlideIn()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			// Share is opened, closed after 0.3 s and reopened. At 0.7 s into the second opening
			// the OK button must still be hidden, and by 1.2 s it is shown, so its delay restarts
			// with the new slide-in.
			var output = game.Run(Open.Concat(new[] { "click ColoringTemplate OnShareButtonClick", "wait 0.3", "key Escape", "wait 0.2",
				"click ColoringTemplate OnShareButtonClick", "wait 0.7", "tree", "wait 0.5", "tree" }).ToArray());

			var trees = output.Split("GameController\n").Skip(1).ToArray();
			Assert.DoesNotContain("ShareOK", trees[0]);
			Assert.Contains("    ShareOK\n", trees[1]);
		}
	}

	[Fact]
	public void ALockedTextureOpensWithARewardedVideoAndTheChoiceIsKept()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			var share = new[] { "click ColoringTemplate OnShareButtonClick", "wait 1.5" };
			var first = game.Run(Open.Concat(share).Concat(new[] { "click BackTexturesController ShowRewardedVideo 2", "tree",
				"toggle BackTexturesController/2/Toggle", "tree", "click ColoringTemplate OnShareOKButtonClick" }).ToArray());
			// Without Skip, index 0 is the text before the first dump, so index 2 is the tree
			// after toggling texture 2.
			var picked = first.Split("GameController\n")[2];
			// Runs again on the same game with its saved prefs, without choosing a texture, to
			// show the choice persisted.
			var again = game.Run(Open.Concat(share).Concat(new[] { "tree", "click ColoringTemplate OnShareOKButtonClick" }).ToArray());

			Assert.Contains("answers: Custom UnlockedContent {Type=Texture, ID=TextureToggle2}", first);
			// The unlocked texture 2 is fully opaque without an UnlockButton, while the still
			// locked texture 1 stays at alpha 0.5 and keeps its UnlockButton.
			Assert.Contains("      2 alpha 1\n        Toggle toggle off\n          Back\n", first);
			Assert.Contains("      1 alpha 0.5\n        Toggle toggle off\n          Back\n        UnlockButton\n", first);
			Assert.Contains("      0 alpha 1\n        Toggle toggle off\n", picked);
			Assert.Contains("      2 alpha 1\n        Toggle toggle on\n", picked);
			Assert.Contains("Texture=2}", first);
			// The choice is stored as the CURRENT_TEXTURE pref, which the second run reads back.
			Assert.Equal(2, game.Prefs["CURRENT_TEXTURE"].GetInt32());
			Assert.Contains("      2 alpha 1\n        Toggle toggle on\n", again);
			Assert.Contains("Texture=2}", again);
		}
	}
}
