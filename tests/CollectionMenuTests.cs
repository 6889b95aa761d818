/*
 * Drives the collection grid in a child player process: opening a collection, downloading one that
 * is absent, failing offline or against an empty server, converting legacy PNG saves into colour
 * files, and tapping pictures to unlock, continue or restart them. Most tests start from
 * Consented, run command scripts through Game and read the printed scene tree. WriteClrs and
 * WritePng write the fixture files before a run. The last test instead loads a scene in process
 * through Engine and calls tmpCM directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

public class CollectionMenuTests
{
	/// <summary>
	/// Returns a Game whose Server is a path named none under the temp folder and whose prefs file
	/// already has result_gdpr and WAS_NOTIFICATION_SHOWN set to 1. Entries in prefs are merged
	/// over those two, so a caller can override them; null prefs leaves just the two flags.
	/// </summary>
	public static Game Consented(Dictionary<string, object> prefs = null)
	{
		var game = new Game { Server = Path.GetTempPath() + "none" };
		var all = new Dictionary<string, object> { ["result_gdpr"] = 1, ["WAS_NOTIFICATION_SHOWN"] = 1 };
		foreach (var p in prefs ?? new Dictionary<string, object>()) all[p.Key] = p.Value;
		game.SetPrefs(all);
		return game;
	}

	/// <summary>
	/// Returns the trimmed lines whose text, after the leading indent, starts with start; for
	/// example start "Picture" picks every Picture line in tree order.
	/// </summary>
	static string[] Lines(string output, string start) { return output.Split('\n').Where(l => l.TrimStart().StartsWith(start)).Select(l => l.Trim()).ToArray(); }

	/// <summary>
	/// Writes a colour save as BinaryWriter lays it out: the int 1 as the four little-endian bytes
	/// 1,0,0,0, then the given bytes unchanged, which tests pass as one RGB triple per region. The
	/// parent folder is created first because File.Create does not create it.
	/// </summary>
	public static void WriteClrs(string path, params byte[] rgb)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (var w = new BinaryWriter(File.Create(path))) { w.Write(1); w.Write(rgb); }
	}

	[Fact]
	public void OpeningACollectionStoresItAndShowsItsGridInBookOrder()
	{
		// Swapping the first two ids in the stock imagesOrder puts image 1 first in the grid, so
		// the first Picture line shows white regions and the second shows the saved colours of
		// image 0.
		using (var game = Consented(new Dictionary<string, object>
		{
			["API"] = 1,
			["COLORING_BOOK_STRUCT"] = File.ReadAllText(Path.Combine(Game.Bin, "Resources/CB_Android.json")).Replace("[0, 1, 2, 3", "[1, 0, 2, 3")
		}))
		{
			// The triples 10,20,30 and 40,50,60 and 70,80,90 appear in the tree as #0A141EFF,
			// #28323CFF and #46505AFF, each byte in hex with full alpha.
			WriteClrs(game.PathOf("SavedImages/Collection0/0.clrs"), 10, 20, 30, 40, 50, 60, 70, 80, 90);

			// A click sent before the first wait must not open the collection; the second run
			// waits first, and only then does the same click lead to the grid.
			var early = game.Run("click Content/0 OnButtonClick", "wait 1", "tree");
			var output = game.Run("wait 1", "click Content/0 OnButtonClick", "wait 1", "tree");

			Assert.DoesNotContain("CollectionName", early);
			Assert.Contains("answers: ContentView 0 {}", output);
			Assert.Equal(0, game.Prefs["CURRENT_COLLECTION"].GetInt32());
			Assert.Equal("Flowers", game.Prefs["CURRENT_COLLECTION_NAME"].GetString());
			Assert.Contains("CollectionName text \"Flowers\"", output);
			// The third entry's regions carry alpha 82; the unlock test below expects every such
			// alpha to be gone once that picture is unlocked.
			Assert.Equal(new[]
			{
				"Picture regions #FFFFFFFF,#FFFFFFFF,#FFFFFFFF,#F0EDF4FF",
				"Picture regions #0A141EFF,#28323CFF,#46505AFF",
				"Picture regions #FFFFFF82,#FFFFFF82,#F0EDF482"
			}, Lines(output, "Picture").Take(3));
			Assert.Equal(8, Lines(output, "Picture").Length);
			Assert.Equal(new[] { "RewardedVideo" }, Lines(output, "RewardedVideo"));
			Assert.Empty(Lines(output, "AdsTile"));
		}
	}

	[Fact]
	public void ACollectionMissingHereIsDownloadedThenOpened()
	{
		using (var game = new Game())
		{
			game.Run("wait 1");
			// The first tree is printed right after the click and must show the Download dialog
			// with its fill at 0.0; the second, a second later, shows the opened collection.
			var output = game.Run("wait 1", "click Content/2 OnButtonClick", "tree", "wait 1", "tree");

			Assert.Matches("Download\\n +Back image #FFFFFFFF\\n +Fill image #FFFFFFFF fill 0\\.0", output);
			Assert.True(File.Exists(game.PathOf("collections/2/default")));
			Assert.Contains("CollectionName text \"Songbirds\"", output);
			Assert.Equal(2, game.Prefs["CURRENT_COLLECTION"].GetInt32());
			// After the server setting is moved to the data folder, reopening collection 2 must
			// still show Songbirds.
			game.Server = game.Data;
			Assert.Contains("CollectionName text \"Songbirds\"", game.Run("wait 1", "click Content/2 OnButtonClick", "wait 1", "tree"));
		}
	}

	[Fact]
	public void OfflineTheDownloadShowsTheWarningAndAFailedOneCanBeTriedAgain()
	{
		using (var game = new Game())
		{
			game.Run("wait 1");
			// With net off, the click must bring the no-internet warning and InfoPanel instead of
			// a Download dialog.
			var offline = game.Run("net off", "wait 1", "click Content/2 OnButtonClick", "wait 1", "tree");
			// An empty server folder lets the click go through but the download fails. The second
			// click, half a second later, tries again, and each failure prints one
			// System.AggregateException line, so two such lines are expected and the collection
			// never opens.
			game.Server = Path.Combine(game.Data, "server");
			Directory.CreateDirectory(game.Server);
			var failed = game.Run("wait 1", "click Content/2 OnButtonClick", "wait 0.5", "click Content/2 OnButtonClick", "wait 0.5", "tree");

			Assert.Contains("NoInternet image #FFFFFF", offline);
			Assert.Contains("InfoPanel", offline);
			Assert.DoesNotContain("Download", offline);
			Assert.DoesNotContain("Download", failed);
			Assert.Equal(2, Lines(failed, "System.AggregateException").Length);
			Assert.DoesNotContain("CollectionName", failed);
		}
	}

	/// <summary>
	/// Writes a size by size RGBA PNG in which every pixel is opaque black except the given ones.
	/// Keys are (x, y) with y counting up from the bottom, hence row size - 1 - y; for example size
	/// 400 and pixel (100, 200) start at byte ((399 - 200) * 400 + 100) * 4 = 318800.
	/// </summary>
	static void WritePng(string path, int size, Dictionary<(int, int), Color32> pixels)
	{
		var data = new byte[size * size * 4];
		for (int i = 3; i < data.Length; i += 4) data[i] = 255;
		foreach (var p in pixels)
		{
			int i = ((size - 1 - p.Key.Item2) * size + p.Key.Item1) * 4;
			data[i] = p.Value.r; data[i + 1] = p.Value.g; data[i + 2] = p.Value.b;
		}
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (var file = File.Create(path)) new ImageWriter().WritePng(data, size, size, ColorComponents.RedGreenBlueAlpha, file);
	}

	[Fact]
	public void LegacySavesOfFullAndHalfSizeAreConvertedThroughTheAnchors()
	{
		using (var game = Consented())
		{
			var red = new Color32(200, 0, 0, 255);
			var blue = new Color32(0, 0, 180, 255);
			// Per the test's name, 0_.png is a full-size save of 400 pixels and 1.png a half-size
			// one of 200; both lie in the legacy Col_0 folder.
			WritePng(game.PathOf("SavedImages/Col_0/0_.png"), 400, new Dictionary<(int, int), Color32> { [(100, 200)] = red, [(300, 200)] = blue });
			WritePng(game.PathOf("SavedImages/Col_0/1.png"), 200, new Dictionary<(int, int), Color32> { [(170, 120)] = blue, [(100, 195)] = red });

			var output = game.Run("wait 1", "click Content/0 OnButtonClick", "wait 1", "tree");

			Assert.False(Directory.Exists(game.PathOf("SavedImages/Col_0")));
			// Each expected file is the int 1 followed by one RGB triple per region. In 0.clrs the
			// red and blue pixels give 200,0,0 and 0,0,180 ahead of a last 240,237,244 triple; in
			// 1.clrs only the blue pixel shows, as the third triple, after two white ones.
			Assert.Equal(new byte[] { 1, 0, 0, 0, 200, 0, 0, 0, 0, 180, 240, 237, 244 }, File.ReadAllBytes(game.PathOf("SavedImages/Collection0/0.clrs")));
			Assert.Equal(new byte[] { 1, 0, 0, 0, 255, 255, 255, 255, 255, 255, 0, 0, 180, 240, 237, 244 }, File.ReadAllBytes(game.PathOf("SavedImages/Collection0/1.clrs")));
			Assert.Contains("Picture regions #C80000FF,#0000B4FF,#F0EDF4FF", output);
		}
	}

	[Fact]
	public void LegacySavesOfEveryNamedPictureAreConvertedAndShownInGridAndContinue()
	{
		using (var game = Consented())
		{
			var (red, green, blue) = (new Color32(200, 0, 0, 255), new Color32(0, 160, 0, 255), new Color32(0, 0, 180, 255));
			// Col_1/7.png is expected to end up as Collection1/0.clrs and Col_0/5_.png as
			// Collection0/5.clrs.
			WritePng(game.PathOf("SavedImages/Col_1/7.png"), 200, new Dictionary<(int, int), Color32> { [(50, 100)] = red, [(150, 80)] = green, [(170, 120)] = blue });
			WritePng(game.PathOf("SavedImages/Col_0/5_.png"), 400, new Dictionary<(int, int), Color32> { [(100, 200)] = blue, [(300, 160)] = green, [(340, 240)] = red });

			// Opens collection 1, prints its grid, continues its first picture, prints the
			// coloring scene, goes back to the grid and with Escape to the menu, then opens
			// collection 0; splitting on GameController and skipping the text before the first
			// tree yields those three trees in order.
			var output = game.Run("wait 1", "click Content/1 OnButtonClick", "wait 1", "tree", "click ContentStorage/0 OnButtonClick", "click ContinueButton OnContinueButtonClick",
				"wait 1", "tree", "click ColoringTemplate LeaveThisScene", "wait 1", "key Escape", "wait 1", "click Content/0 OnButtonClick", "wait 1", "tree");

			var trees = output.Split("GameController\n").Skip(1).ToArray();
			Assert.Equal("Picture regions #C80000FF,#00A000FF,#0000B4FF,#F0EDF4FF", Lines(trees[0], "Picture").First());
			Assert.Contains("ColoringTemplate regions #C80000FF,#00A000FF,#0000B4FF,#F0EDF4FF", trees[1]);
			// In collection 0 the converted picture is the sixth entry, index 5, with blue, green
			// and red taken from the 400-pixel image.
			Assert.Equal("Picture regions #0000B4FF,#00A000FF,#C80000FF,#F0EDF4FF", Lines(trees[2], "Picture")[5]);
			Assert.True(File.Exists(game.PathOf("SavedImages/Collection1/0.clrs")) && File.Exists(game.PathOf("SavedImages/Collection0/5.clrs")));
		}
	}

	[Fact]
	public void TappingAPictureUnlocksContinuesOrStartsItAsItsStateSays()
	{
		using (var game = Consented())
		{
			// A colour save for image 0 makes tapping that picture offer to continue it.
			WriteClrs(game.PathOf("SavedImages/Collection0/0.clrs"), 10, 20, 30, 40, 50, 60, 70, 80, 90);
			// Tap locked picture 2, accept the rewarded video, tap picture 0 and continue it. The
			// split keeps the text before the first tree at index 0, so trees 1 to 4 are the video
			// dialog, the unlocked grid, the loading dialog and the coloring scene.
			var grid = game.Run("wait 1", "click Content/0 OnButtonClick", "wait 1", "click ContentStorage/2 OnButtonClick", "tree",
				"click GUIManager OnRewardedVideoButtonClick", "tree", "click ContentStorage/0 OnButtonClick", "tree",
				"click ContinueButton OnContinueButtonClick", "wait 1", "tree");
			// Picture 1 has no save, so a tap alone reaches the coloring scene with white regions.
			var fresh = game.Run("wait 1", "click Content/0 OnButtonClick", "wait 1", "click ContentStorage/1 OnButtonClick", "wait 1", "tree");
			// Picture 0 has a save, but NewWorkButton starts it over with white regions and leaves
			// CURRENT_IMAGE at 0.
			var newWork = game.Run("wait 1", "click Content/0 OnButtonClick", "wait 1", "click ContentStorage/0 OnButtonClick", "click NewWorkButton OnNewWorkButtonClick", "wait 1", "tree");

			var trees = grid.Split("GameController\n");
			Assert.Contains("RewardedVideoDialog\n", trees[1]);
			Assert.Contains("ads: show rewarded video", grid);
			Assert.Contains("answers: Custom UnlockedContent {Type=Image, ID=Collection0Image_2}", grid);
			Assert.DoesNotContain("RewardedVideo", trees[2].Substring(trees[2].IndexOf("Canvas")));
			Assert.Equal(8, Lines(trees[2], "Picture regions #").Count(l => !l.Contains("82")));
			// The unlock is stored under Collection0Image_2 with value 1, the same ID that the
			// answers line reports.
			Assert.Equal(1, game.Prefs["Collection0Image_2"].GetInt32());
			Assert.Contains("LoadingDialog\n", trees[3]);
			Assert.Contains("ColoringTemplate regions #0A141EFF,#28323CFF,#46505AFF", trees[4]);
			Assert.Contains("ColoringTemplate regions #FFFFFFFF,#FFFFFFFF,#FFFFFFFF,#F0EDF4FF", fresh);
			Assert.Contains("ColoringTemplate regions #FFFFFFFF,#FFFFFFFF,#F0EDF4FF", newWork);
			Assert.Equal(0, game.Prefs["CURRENT_IMAGE"].GetInt32());
		}
	}

	[Fact]
	public void TheNewBadgeOfCollectionFourteenIsClearedOnTap()
	{
		// The book holds only collection 14 with images 0, 1 and 2. A 0 under c_14_b_0_i_1 marks
		// image 1 as unseen, while image 2 is set to 1 and image 0 has no key.
		using (var game = Consented(new Dictionary<string, object>
		{
			["API"] = 1, ["c_14_b_0_i_1"] = 0, ["c_14_b_0_i_2"] = 1,
			["COLORING_BOOK_STRUCT"] = MainMenuTests.Book(MainMenuTests.Collection(14, 0, "Winter", 0, 1, 2))
		}))
		{
			// Collection 0's asset file is copied in as collections/14/default, and previews/14 is
			// written as a minimal file that names one Sprite asset.
			Directory.CreateDirectory(game.PathOf("collections/14"));
			File.Copy(Path.Combine(Game.Bin, "StreamingAssets/0/default"), game.PathOf("collections/14/default"));
			Directory.CreateDirectory(game.PathOf("previews"));
			File.WriteAllText(game.PathOf("previews/14"), "{\"assets\":[{\"name\":\"14\",\"type\":\"Sprite\"}]}");

			var output = game.Run("wait 1", "click Content/0 OnButtonClick", "wait 1", "tree", "click ContentStorage/1 OnButtonClick", "wait 1", "tree");

			var trees = output.Split("GameController\n");
			// The only NewIcon belongs to the picture tapped next, ContentStorage/1, and that tap
			// sets c_14_b_0_i_1 to 1.
			Assert.Contains("regions #FFFFFFFF,#FFFFFFFF,#FFFFFFFF,#F0EDF4FF\n          NewIcon\n", trees[1]);
			Assert.Single(Lines(trees[1], "NewIcon"));
			Assert.Equal(1, game.Prefs["c_14_b_0_i_1"].GetInt32());
			Assert.Contains("ColoringTemplate", trees[2]);
		}
	}

	[Fact]
	public void TheOlderGridFillerPutsTheVectorAssetsIntoItsSlots()
	{
		// Runs tmpCM inside the test process: Engine is reset, PERSISTENT_DATA_PATH points at a
		// fresh folder, and the collection prefs are set before the scene loads.
		Engine.Reset();
		var data = Path.Combine(Path.GetTempPath(), "cb-tmpcm-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
		PlayerPrefs.SetInt("CURRENT_COLLECTION", 1);
		PlayerPrefs.SetString("CURRENT_COLLECTION_NAME", "Flowers");
		var storage = new GameObject[1];
		tmpCM filler = null;
		UnityEngine.UI.Text name = null;
		// The scene builds four inactive slots, each holding Slot, Holder and Picture with an
		// SVGRenderer, because the assertions reach the renderer as child 0 of child 0.
		Engine.RegisterScene("OldGrid", () =>
		{
			storage[0] = new GameObject("ContentStorage");
			for (int i = 0; i < 4; i++)
			{
				var slot = new GameObject("Slot" + i);
				slot.transform.SetParent(storage[0].transform, false);
				slot.SetActive(false);
				var holder = new GameObject("Holder");
				holder.transform.SetParent(slot.transform, false);
				var picture = new GameObject("Picture");
				picture.transform.SetParent(holder.transform, false);
				picture.AddComponent<SVGImporter.SVGRenderer>();
			}
			name = new GameObject("CollectionName").AddComponent<UnityEngine.UI.Text>();
			filler = new GameObject("tmpCM").AddComponent<tmpCM>();
			filler.ContentStorage = storage[0].transform;
			filler.CollectionName = name;
		});

		UnityEngine.SceneManagement.SceneManager.LoadScene("OldGrid");
		// One frame loads the scene, and no slot may be active before SetNewImages runs.
		Engine.Frame();
		var slots = Enumerable.Range(0, 4).Select(i => storage[0].transform.GetChild(i)).ToArray();
		Assert.DoesNotContain(slots, s => s.gameObject.activeSelf);
		// Filling from index 0 must turn on three slots showing picture0 to picture2 and leave the
		// fourth off. picture1 has four layers, and the name text must equal the
		// CURRENT_COLLECTION_NAME pref set above.
		filler.SetNewImages(0);

		Assert.Equal(new[] { true, true, true, false }, slots.Select(s => s.gameObject.activeSelf));
		Assert.Equal(new[] { "picture0", "picture1", "picture2" }, slots.Take(3).Select(s => s.GetChild(0).GetChild(0).GetComponent<SVGImporter.SVGRenderer>().vectorGraphics.name));
		Assert.Equal(4, slots[1].GetChild(0).GetChild(0).GetComponent<SVGImporter.SVGRenderer>().vectorGraphics.layers.Length);
		Assert.Equal("Flowers", name.text);
		Directory.Delete(data, true);
	}
}
