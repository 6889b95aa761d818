/*
 * Tests main menu dialogs and navigation: the RateUs prompt, the quit and purchase dialogs, the
 * Escape key in each scene, the offline bar and restored scroll positions. Visit opens the first
 * collection, comes back with Escape and prints the tree. Trees splits output at each Main Camera
 * line and skips the text before it, giving one part per tree, and RateUs looks for a RateUs node
 * two spaces deep.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class MenuTests
{
	static readonly string[] Visit = { "click Content/0 OnButtonClick", "wait 1", "key Escape", "wait 1", "tree" };
	static bool RateUs(string tree) { return tree.Contains("\n  RateUs\n"); }
	static string[] Trees(string output) { return output.Split("Main Camera camera").Skip(1).ToArray(); }

	[Fact]
	public void RateUsShowsOnTheThirdEntranceAfterScrollingUntilNeverOrRate()
	{
		// The players start with ENTRANCE_COUNT 2, 3 and 1, so the start of each run makes it 3, 3
		// and 2.
		using (var game = CollectionMenuTests.Consented(new Dictionary<string, object> { ["ENTRANCE_COUNT"] = 2 }))
		using (var rated = CollectionMenuTests.Consented(new Dictionary<string, object> { ["ENTRANCE_COUNT"] = 3 }))
		using (var second = CollectionMenuTests.Consented(new Dictionary<string, object> { ["ENTRANCE_COUNT"] = 1 }))
		{
			// Expected per tree with BotCanvas: start, a plain visit, a visit after scrolling
			// where the prompt appears over BlockPanel, after Escape closes it, and a later visit
			// in the same session where it stays hidden.
			var first = game.Run(new[] { "wait 1", "tree" }.Concat(Visit).Concat(new[] { "scroll Content 500" }).Concat(Visit)
				.Concat(new[] { "key Escape", "tree" }).Concat(Visit).ToArray());
			// A new session shows the prompt again until Never is tapped; that sets
			// SHOW_RATEUS_DIALOG to 0, and the next session shows nothing.
			var again = game.Run(new[] { "wait 1", "scroll Content 500" }.Concat(Visit).Concat(new[] { "click BotCanvas OnNeverButtonClick", "tree" }).ToArray());
			var never = game.Run(new[] { "wait 1", "scroll Content 500" }.Concat(Visit).ToArray());
			// Rating opens the app's store page URL and also sets SHOW_RATEUS_DIALOG to 0.
			var rate = rated.Run(new[] { "wait 1", "scroll Content 500" }.Concat(Visit).Concat(new[] { "click BotCanvas OnRateUsButtonClick" }).ToArray());
			// With ENTRANCE_COUNT reaching only 2 at this start, the prompt must not appear.
			var early = second.Run(new[] { "wait 1", "scroll Content 500" }.Concat(Visit).ToArray());

			Assert.Equal(new[] { false, false, true, false, false }, Trees(first).Where(t => t.Contains("BotCanvas")).Select(RateUs));
			Assert.Contains("  BlockPanel\n  RateUs\n", first);
			Assert.True(RateUs(again));
			Assert.False(RateUs(again.Substring(again.LastIndexOf("Main Camera"))));
			Assert.Equal(0, game.Prefs["SHOW_RATEUS_DIALOG"].GetInt32());
			Assert.False(RateUs(never));
			Assert.True(RateUs(rate));
			Assert.Contains("open url: https://play.google.com/store/apps/details?id=com.belmeto.coloring.adult", rate);
			Assert.Equal(0, rated.Prefs["SHOW_RATEUS_DIALOG"].GetInt32());
			Assert.False(RateUs(early));
		}
	}

	[Fact]
	public void QuitAndPurchaseDialogsOpenAndCloseAndQuitEndsTheApp()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			var output = game.Run("wait 1", "click BotCanvas ShowQuitDialog", "tree", "click BotCanvas OnStayButtonClick", "tree", "click BotCanvas ShowPurchaseDialog", "tree",
				"click BotCanvas OnLaterPurchaseButtonClick", "tree", "click BotCanvas ShowQuitDialog", "click BotCanvas OnQuitButtonClick", "tree");

			// For each tree, joins the top-level nodes after BotCanvas up to the banner button: an
			// open dialog shows as BlockPanel plus the dialog, and an empty string means none.
			// Five trees are asked for but four are expected, since OnQuitButtonClick ends the
			// player before the last tree command.
			var dialogs = Trees(output).Select(t => string.Join(",", t.Split('\n').Where(l => l.StartsWith("  ") && !l.StartsWith("   ") && t.IndexOf(l) > t.IndexOf("BotCanvas")).Select(l => l.Trim()).TakeWhile(l => l != "BannerButton image #FFFFFFFF")));
			Assert.Equal(new[] { "BlockPanel,Quit", "", "BlockPanel,Purchase", "" }, dialogs);
		}
	}

	[Fact]
	public void TheBackKeyClosesTheTopmostThingInEachScene()
	{
		using (var game = new Game { Server = Path.GetTempPath() + "none" })
		{
			CollectionMenuTests.WriteClrs(game.PathOf("SavedImages/Collection0/0.clrs"), 1, 2, 3, 4, 5, 6, 7, 8, 9);
			// Menu: Escape opens Quit beside the consent canvas, and Escape again closes it. After
			// Yes and the GDPR button the canvas shows its BackButton, Escape removes the canvas,
			// and the next Escape brings Quit back.
			var menu = game.Run("wait 1", "key Escape", "tree", "key Escape", "tree", "click ConsentCanvas OnYesClicked", "click ConsentCanvas OnGDPRButtonClick", "tree",
				"key Escape", "tree", "key Escape", "tree");
			// Grid: Escape cancels the loading dialog and then the rewarded-video dialog, and a
			// further Escape leaves for the menu; BackButton does the same.
			var grid = game.Run("wait 1", "click Content/0 OnButtonClick", "wait 1", "click ContentStorage/0 OnButtonClick", "key Escape", "tree",
				"click ContentStorage/2 OnButtonClick", "key Escape", "tree", "key Escape", "wait 1", "tree", "click Content/0 OnButtonClick", "wait 1",
				"click BackButton SetMainMenuScene", "wait 1", "tree");
			// Coloring: Escape closes the palette list, then the share frame, then leaves for the
			// grid, reporting LevelEnd for image 1.
			var coloring = game.Run("wait 1", "click Content/0 OnButtonClick", "wait 1", "click ContentStorage/1 OnButtonClick", "wait 1",
				"click PalettesPanel ActivatePalleteList", "key Escape", "tree", "click ColoringTemplate OnShareButtonClick", "key Escape", "tree", "key Escape", "wait 1", "tree");

			var m = Trees(menu);
			Assert.Contains("  Quit\n", m[0]);
			Assert.Contains("ConsentCanvas", m[0]);
			Assert.DoesNotContain("  Quit\n", m[1]);
			Assert.Contains("ConsentCanvas\n  BackButton\n", m[2]);
			Assert.DoesNotContain("ConsentCanvas", m[3]);
			Assert.Contains("  Quit\n", m[4]);
			var g = Trees(grid);
			Assert.DoesNotContain("LoadingDialog", g[0]);
			Assert.DoesNotContain("RewardedVideoDialog", g[1]);
			Assert.Contains("ContentStorage", g[1]);
			Assert.Contains("CollectionsScroll", g[2]);
			Assert.Contains("CollectionsScroll", g[3]);
			var c = Trees(coloring);
			Assert.DoesNotContain("PalettesPanel", c[0]);
			Assert.Contains("WorkPanel", c[0]);
			Assert.DoesNotContain("Frame", c[1]);
			Assert.Contains("WorkPanel", c[1]);
			Assert.Contains("ContentStorage", c[2]);
			Assert.Contains("answers: LevelEnd Collection 0, image 1", coloring);
		}
	}

	[Fact]
	public void StartedOfflineTheMenuShowsTheNoInternetBarOncePerSession()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			// The offline bar shows in the first menu tree but not after a Visit, nor in a later
			// online session.
			var output = game.Run(new[] { "net off", "wait 1", "tree" }.Concat(Visit).ToArray());
			var online = game.Run("wait 1", "tree");

			var trees = Trees(output);
			Assert.Contains("  InfoPanel\n    NoInternetText\n", trees[0]);
			Assert.DoesNotContain("InfoPanel", trees[1]);
			Assert.DoesNotContain("InfoPanel", online);
		}
	}

	[Fact]
	public void ScrollPositionsComeBackWhereTheyWereLeft()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			// Each offset must come back where it was left: Content 700 after returning from a
			// collection, ContentStorage 300 on reopening that collection but 0 in a different
			// one, and PaletteList 250 when the list opens for another picture.
			var output = game.Run("wait 1", "scroll Content 700", "click Content/0 OnButtonClick", "wait 1", "scroll ContentStorage 300", "key Escape", "wait 1", "tree",
				"click Content/0 OnButtonClick", "wait 1", "tree", "key Escape", "wait 1", "click Content/1 OnButtonClick", "wait 1", "tree",
				"click ContentStorage/0 OnButtonClick", "wait 1", "click PalettesPanel ActivatePalleteList", "scroll PaletteList 250", "click PalettesPanel ExitPaletteList",
				"click ColoringTemplate LeaveThisScene", "wait 1", "click ContentStorage/1 OnButtonClick", "wait 1", "click PalettesPanel ActivatePalleteList", "tree");
			var y = output.Split('\n').Where(l => l.Contains(" scroll ")).Select(l => l.Trim()).ToArray();

			Assert.Equal(new[] { "Content scroll 700", "ContentStorage scroll 300", "ContentStorage scroll 0", "PaletteList scroll 250" }, y);
		}
	}
}
