/*
 * Tests the content update path against a per-test copy of a server folder. The game reads an API
 * number from the database file, downloads the matching book info and previews, and offers new
 * collections in a panel that opens them in the menu. The tests edit or delete server files to
 * check that a missing key, info file or preview is logged while the menu still shows the built-in
 * collections.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class UpdateTests
{
	/// <summary>
	/// Copies the fixture server folder into this game's data directory, so each test can change or
	/// delete server files without touching the shared fixture.
	/// </summary>
	static Game WithServer()
	{
		var game = new Game();
		game.Server = Path.Combine(game.Data, "server");
		foreach (var file in Directory.GetFiles(Path.Combine(Game.Bin, "server"), "*", SearchOption.AllDirectories))
		{
			// The path relative to the fixture root keeps the subfolder layout, for example
			// storage/android/info2/info.
			var copy = Path.Combine(game.Server, Path.GetRelativePath(Path.Combine(Game.Bin, "server"), file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		return game;
	}

	[Fact]
	public void ANewerBookIsDownloadedOnceAndItsNewCollectionIsOfferedAndOpened()
	{
		using (var game = WithServer())
		{
			var output = game.Run("wait 2", "tree", "click NewCollectionsPanel OnNewCollectionsButtonClick", "wait 0.2", "tree", "wait 1", "tree",
				"click Content/0/0 OnButtonClick", "wait 1", "tree");
			var prefs = game.Prefs;
			// The info is removed from the server before the restart, so the restart can only show
			// "Songbirds" from what the first run stored.
			Directory.Delete(Path.Combine(game.Server, "storage/android/info2"), true);
			var restart = game.Run("wait 2", "tree");

			// Menu dumps start with the camera line, so Skip(1) leaves one entry per "tree"
			// command.
			var trees = output.Split("Main Camera camera").Skip(1).ToArray();
			Assert.Contains("  NewCollectionsPanel\n    NewCollectionsButton\n", trees[0]);
			Assert.Contains("      Content scroll 0\n        EmptySlot(Clone)\n        Collection(Clone)\n", trees[1]);
			// After another second the new collection sits inside the empty slot with its preview
			// and name, and the offer panel is gone.
			Assert.Contains("      Content scroll 0\n        EmptySlot(Clone)\n          Collection(Clone)\n            Preview image #FFFFFFFF\n            Name text \"Songbirds\"\n", trees[2]);
			Assert.DoesNotContain("NewCollectionsPanel", trees[2]);
			Assert.Contains("CollectionName text \"Songbirds\"", trees[3]);
			Assert.True(File.Exists(game.PathOf("collections/2/default")));
			Assert.Equal(2, prefs["API"].GetInt32());
			Assert.Contains("\"collectionID\": 2", prefs["COLORING_BOOK_STRUCT"].GetString());
			Assert.Contains("collection2=Songbirds", prefs["LOCALIZE"].GetString());
			// Progress for both images of the new collection starts at 0.
			Assert.Equal(0, prefs["c_2_b_0_i_0"].GetInt32());
			Assert.Equal(0, prefs["c_2_b_0_i_1"].GetInt32());
			Assert.Contains("Name text \"Songbirds\"", restart);
			Assert.DoesNotContain("NewCollectionsPanel", restart);
			Assert.Equal("", game.Errors);
		}
	}

	[Fact]
	public void ANewCollectionsPreviewIsFetchedByItsId()
	{
		using (var game = WithServer())
		{
			var info = Path.Combine(game.Server, "storage/android/info2/info");
			// The info holds the book JSON as an escaped string, so the ID is replaced in escaped
			// form. The preview is moved to match, so it is found only if it is fetched by the new
			// ID 8.
			File.WriteAllText(info, File.ReadAllText(info).Replace("\\\"collectionID\\\": 2", "\\\"collectionID\\\": 8"));
			File.Move(Path.Combine(game.Server, "storage/android/previews/2"), Path.Combine(game.Server, "storage/android/previews/8"));

			Assert.Contains("  NewCollectionsPanel\n    NewCollectionsButton\n", game.Run("wait 2", "tree"));
			Assert.True(File.Exists(game.PathOf("previews/8")));
		}
	}

	[Fact]
	public void TheNoticesSlideDownAtTheirAnchoredX()
	{
		using (var game = WithServer())
		{
			Directory.Move(game.Server, Path.Combine(game.Data, "none"));
			// InProcess runs the game in this process, so RectTransforms can be read directly
			// instead of parsed from output.
			InProcess.Play(game.Data, "net off", "wait 1");
			Assert.Equal(0f, InProcess.Find("InfoPanel").anchoredPosition.x);
			InProcess.Play(game.Data, "wait 2");
			Assert.Equal(new Vector2(0f, -136f), InProcess.Find("NewCollectionsPanel").anchoredPosition);
		}
	}

	[Fact]
	public void AMissingKeyOrFileIsLoggedAndTheMenuGoesOn()
	{
		using (var game = WithServer())
		{
			// Without the API key the exception is logged, but the menu still shows two
			// collections.
			File.WriteAllText(Path.Combine(game.Server, "database.json"), "{}");
			var noKey = game.Run("wait 2", "tree");
			var noKeyErrors = game.Errors;
			// API 3 points to info3, which does not exist; the stored API stays 1.
			File.WriteAllText(Path.Combine(game.Server, "database.json"), "{\"API_ANDROID_2\": 3}");
			var noFile = game.Run("wait 2", "tree");
			var api = game.Prefs["API"].GetInt32();
			File.WriteAllText(Path.Combine(game.Server, "database.json"), "{\"API_ANDROID_2\": 2}");
			File.Delete(Path.Combine(game.Server, "storage/android/previews/2"));
			// The outputs of two runs are joined; the last menu dump must show a BannerTile
			// although the preview is missing.
			var noPreview = game.Run("wait 2") + game.Run("wait 2", "tree");

			Assert.Contains("System.ArgumentNullException", noKeyErrors);
			Assert.Contains("Object does not exist at location: android/info3/info", noFile);
			Assert.Equal(1, api);
			Assert.Equal(2, noKey.Split('\n').Count(l => l.Trim() == "Collection(Clone)"));
			Assert.Equal(2, noFile.Split('\n').Count(l => l.Trim() == "Collection(Clone)"));
			Assert.Contains("Object does not exist at location: android/previews/2", noPreview);
			Assert.Contains("BannerTile", noPreview.Split("Main Camera").Last());
			// Errors is read after the last run, which must log nothing.
			Assert.Equal("", game.Errors);
		}
	}
}
