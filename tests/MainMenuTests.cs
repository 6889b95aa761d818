/*
 * Tests main menu start-up through child-process runs: the first launch, later launches that read
 * the book from prefs, the order of collection buttons, the new badge of collection 14,
 * notification scheduling and stored texts. Collection and Book build the COLORING_BOOK_STRUCT
 * JSON that tests put into prefs, with one default book per collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class MainMenuTests
{
	static string Resource(string name) { return File.ReadAllText(Path.Combine(Game.Bin, "Resources", name)); }

	[Fact]
	public void FirstStartLoadsTheBookCountsTheLaunchAndSchedulesTheNotification()
	{
		using (var game = new Game { Server = Path.GetTempPath() + "none" })
		{
			// Legacy saves: Col_1 holds 7.png and 8.png and Col_3 holds 0.png. After the first
			// start, the content of 7.png must sit in Col_1/0.png and the other two files must be
			// gone.
			var old = game.PathOf("SavedImages/Col_1");
			Directory.CreateDirectory(old);
			File.WriteAllText(Path.Combine(old, "7.png"), "seven");
			File.WriteAllText(Path.Combine(old, "8.png"), "eight");
			Directory.CreateDirectory(game.PathOf("SavedImages/Col_3"));
			File.WriteAllText(game.PathOf("SavedImages/Col_3/0.png"), "zero");

			var output = game.Run("wait 1");

			var prefs = game.Prefs;
			Assert.Equal(Resource("CB_Android.json"), prefs["COLORING_BOOK_STRUCT"].GetString());
			Assert.Equal(1, prefs["ENTRANCE_COUNT"].GetInt32());
			Assert.Equal(0, prefs["IsFirstUpdatedRun"].GetInt32());
			Assert.Equal(3, prefs["API_VERSION"].GetInt32());
			Assert.Contains("NotifyHelper.startAfter(currentActivity, ", output);
			Assert.Contains(", Time to colour, A new picture is waiting for you)", output);
			Assert.Matches("^[0-9a-f]{8}$", prefs["NOTIFICATION_ID"].GetString());
			Assert.Equal("seven", File.ReadAllText(Path.Combine(old, "0.png")));
			Assert.False(File.Exists(Path.Combine(old, "8.png")));
			Assert.False(File.Exists(game.PathOf("SavedImages/Col_3/0.png")));
		}
	}

	[Fact]
	public void MainMenuShowsOneButtonPerCollectionInSortOrderWithTheBannerFourth()
	{
		using (var game = new Game())
		{
			game.Run("wait 1");
			var tree = game.Run("wait 1", "tree");

			// Name lines are indented ten spaces, so Substring(20) drops "          Name text "
			// and leaves the quoted name.
			var names = tree.Split('\n').Where(l => l.StartsWith("          Name text ")).ToArray();
			Assert.Equal(new[] { "\"Flowers\"", "\"Animals\"", "\"Songbirds\"" }, names.Select(l => l.Substring(20).Trim()));
			var content = tree.Split('\n').Where(l => l.StartsWith("        ") && !l.StartsWith("         ")).Select(l => l.Trim()).ToArray();
			// Content entries are indented exactly eight spaces: three collections, then the
			// banner fourth.
			Assert.Equal(new[] { "Collection(Clone)", "Collection(Clone)", "Collection(Clone)", "BannerTile(Clone) image #FFFFFFFF" }, content);
		}
	}

	[Fact]
	public void SecondStartReadsTheBookFromPrefsAndTheCountStopsAtThree()
	{
		using (var game = new Game { Server = Path.GetTempPath() + "none" })
		{
			game.Run("wait 1");
			// A book with only Flowers replaces the stored struct, and the other prefs are written
			// back as their JsonElements.
			var stored = Book(Collection(0, 0, "Flowers", 0));
			var prefs = game.Prefs.ToDictionary(p => p.Key, p => (object)p.Value);
			prefs["COLORING_BOOK_STRUCT"] = stored;
			game.SetPrefs(prefs);

			// Counting the first run, four starts take ENTRANCE_COUNT to 3, where it stays. The
			// stored book is not overwritten, the notification is cancelled, and only one
			// collection button shows.
			game.Run("wait 1");
			var output = game.Run("wait 1", "tree");
			game.Run("wait 1");

			Assert.Equal(3, game.Prefs["ENTRANCE_COUNT"].GetInt32());
			Assert.Equal(stored, game.Prefs["COLORING_BOOK_STRUCT"].GetString());
			Assert.Contains("NotifyHelper.cancel(currentActivity, ", output);
			Assert.Single(output.Split('\n'), l => l.Trim() == "Collection(Clone)");
		}
	}

	/// <summary>
	/// Returns one collection's JSON with an empty previewPath and a single book with id 0, named
	/// default, version 1, holding the given image order and no blocked images.
	/// </summary>
	public static string Collection(int id, int sortOrder, string name, params int[] images)
	{
		return "{\"collectionID\":" + id + ",\"sortOrder\":" + sortOrder + ",\"collectionName\":\"" + name + "\",\"previewPath\":\"\",\"booksArray\":[{\"bookID\":0,\"sortOrder\":0,\"bookName\":\"default\",\"bookVersion\":1,\"imagesOrder\":[" + string.Join(",", images) + "],\"blockedImages\":[]}]}";
	}

	public static string Book(params string[] collections) { return "{\"collectionsArray\":[" + string.Join(",", collections) + "]}"; }

	[Fact]
	public void CollectionFourteenShowsTheNewBadgeWhileAPictureIsUnseen()
	{
		using (var game = new Game { Server = Path.GetTempPath() + "none" })
		{
			Directory.CreateDirectory(game.PathOf("previews"));
			File.WriteAllText(game.PathOf("previews/14"), "{\"assets\":[{\"name\":\"14\",\"type\":\"Sprite\"}]}");
			// A 0 under c_14_b_0_i_1 marks image 1 of collection 14 as unseen, so only Winter gets
			// a NewIcon.
			game.SetPrefs(new Dictionary<string, object>
			{
				["API"] = 1, ["ENTRANCE_COUNT"] = 3, ["WAS_NOTIFICATION_SHOWN"] = 1, ["result_gdpr"] = 1,
				["COLORING_BOOK_STRUCT"] = Book(Collection(0, 0, "Flowers", 0, 1), Collection(14, 1, "Winter", 0, 1)),
				["c_14_b_0_i_1"] = 0
			});

			var tree = game.Run("wait 1", "tree");

			Assert.Contains("Name text \"Winter\"\n          NewIcon", tree);
			Assert.Single(tree.Split('\n'), l => l.Trim() == "NewIcon");
		}
	}

	[Fact]
	public void NotificationIsNotScheduledOnceItsDateHasPassedOrItWasShown()
	{
		using (var game = new Game { Server = Path.GetTempPath() + "none" })
		{
			// With the date an hour past, the first run sets WAS_NOTIFICATION_SHOWN and schedules
			// nothing. The second run schedules nothing either, and the old id is kept.
			game.SetPrefs(new Dictionary<string, object> { ["NOTIFICATION_DATE"] = DateTime.Now.AddHours(-1).ToString(), ["NOTIFICATION_ID"] = "old" });
			var passed = game.Run("wait 1");
			Assert.Equal(1, game.Prefs["WAS_NOTIFICATION_SHOWN"].GetInt32());
			var shown = game.Run("wait 1");

			Assert.DoesNotContain("NotifyHelper", passed + shown);
			Assert.Equal("old", game.Prefs["NOTIFICATION_ID"].GetString());
		}
	}

	[Fact]
	public void StoredTextsWinAndAMissingKeyFallsBackToTheBookName()
	{
		using (var game = new Game { Server = Path.GetTempPath() + "none" })
		{
			// LOCALIZE holds key=value lines. collection0 renames Flowers to Blumen, Animals keeps
			// its book name, and the absent notification keys print as [ERROR KEY name].
			game.SetPrefs(new Dictionary<string, object> { ["LOCALIZE"] = "collection0=Blumen\r\nsharing_text=Schau" });

			var output = game.Run("wait 1", "tree");

			Assert.Contains("Name text \"Blumen\"", output);
			Assert.Contains("Name text \"Animals\"", output);
			Assert.Contains(", [ERROR KEY notification_title], [ERROR KEY notification_text])", output);
		}
	}
}
