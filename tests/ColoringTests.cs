/*
 * Tests the coloring scene: tap fills with undo and redo, when colours get saved, camera zoom and
 * pan limits, the pipette and palette paging and locking, and, in process, hit testing and the
 * move history. Open is the shared prefix that opens picture 0 of collection 0, and With appends a
 * test's own commands to it. Regions reads the colours from the last ColoringTemplate line of a
 * tree, and Trees splits output into one string per printed tree.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ColoringTests
{
	/// <summary>
	/// Screen taps for the fill tests. The expected region lists show A hitting the first region, B
	/// the second and Background the last, while Between must change none of them.
	/// </summary>
	const string A = "tap 270 1127", B = "tap 810 1127", Background = "tap 540 1640", Between = "tap 540 1127";
	static readonly string[] Open = { "wait 1", "click Content/0 OnButtonClick", "wait 1", "click ContentStorage/0 OnButtonClick", "wait 1" };

	static string[] With(params string[] commands) { return Open.Concat(commands).ToArray(); }
	/// <summary>
	/// Substring(25) drops the 25 characters of "ColoringTemplate regions " and leaves the
	/// comma-separated colours.
	/// </summary>
	static string Regions(string tree) { return tree.Split('\n').Last(l => l.StartsWith("ColoringTemplate regions")).Substring(25); }
	/// <summary>
	/// Skip(1) drops the text printed before the first tree.
	/// </summary>
	static string[] Trees(string output) { return output.Split("GameController\n").Skip(1).ToArray(); }
	static string Cell(int i) { return "toggle PaletteCells/" + i; }

	[Fact]
	public void ATapFillsTheTopmostRegionWithTheRadialAnimationAndUndoRedoWalkTheHistory()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			// Trees in order: before any tap; right after A, with RadialFilling still under
			// RadialPool; after a wait, with the pool empty; after A again and Between; after
			// undo; after redo.
			var trees = Trees(game.Run(With("tree", A, "tree", "wait 1", "tree", A, Between, "tree", "click ColoringTemplate MakeUndo", "wait 1", "tree",
				"click ColoringTemplate MakeRedo", "wait 1", "tree")));

			Assert.Equal("#FFFFFFFF,#FFFFFFFF,#F0EDF4FF", Regions(trees[0]));
			Assert.Equal("#FF6347FF,#FFFFFFFF,#F0EDF4FF", Regions(trees[1]));
			Assert.Contains("RadialPool\n  RadialFilling(Clone)\n", trees[1]);
			Assert.Contains("RadialPool\nColoringTemplate", trees[2]);
			Assert.Equal("#FF6347FF,#FFFFFFFF,#F0EDF4FF", Regions(trees[3]));
			Assert.Contains("RadialPool\nColoringTemplate", trees[3]);
			Assert.Equal("#FFFFFFFF,#FFFFFFFF,#F0EDF4FF", Regions(trees[4]));
			Assert.Equal("#FF6347FF,#FFFFFFFF,#F0EDF4FF", Regions(trees[5]));
		}
	}

	[Fact]
	public void EveryTenthFillPauseAndLeavingSaveTheColours()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			var file = game.PathOf("SavedImages/Collection0/0.clrs");
			var fills = new List<string>();
			// Three rounds of a palette cell plus three taps make nine fills and leave no file;
			// one more round adds cell 3 and A as the tenth fill, and that one writes the save.
			for (int i = 0; i < 3; i++) fills.AddRange(new[] { Cell(i), A, B, Background });
			game.Run(With(fills.ToArray()));
			Assert.False(File.Exists(file));

			fills.AddRange(new[] { Cell(3), A });
			game.Run(With(fills.ToArray()));
			Assert.Equal(new byte[] { 1, 0, 0, 0, 154, 205, 50, 255, 215, 0, 255, 215, 0 }, File.ReadAllBytes(file));

			File.Delete(file);
			// pause saves after a single fill: the first region holds 255,99,71, the same #FF6347
			// that a plain tap gave in the first test.
			game.Run(With(A, "pause"));
			Assert.Equal(new byte[] { 1, 0, 0, 0, 255, 99, 71, 255, 255, 255, 240, 237, 244 }, File.ReadAllBytes(file));

			File.Delete(file);
			// Leaving with Escape also saves, reports LevelEnd with success False, and the grid
			// then shows B's region in the new colour.
			var left = game.Run(With(B, "key Escape", "wait 1", "tree"));
			Assert.Equal(new byte[] { 1, 0, 0, 0, 255, 255, 255, 255, 99, 71, 240, 237, 244 }, File.ReadAllBytes(file));
			Assert.Matches("answers: LevelEnd Collection 0, image 0 \\{score=0\\.9[0-9]*, success=False\\}", left);
			Assert.Contains("Picture regions #FFFFFFFF,#FF6347FF,#F0EDF4FF", left);
		}
	}

	[Fact]
	public void PinchZoomsBetweenTheLimitsAndDragPansWithinTheBounds()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			// Each Main Camera line is cut after its 19-character "Main Camera camera " prefix,
			// which leaves size and position.
			var cameras = game.Run(With("tree", "drag 540 960 440 960", "tree", "pinch 0.5", "drag 540 960 440 960", "tree",
				"drag 540 960 -2000 960", "tree", "pinch 0.01", "tree", "pinch 100", "tree"))
				.Split('\n').Where(l => l.StartsWith("Main Camera")).Select(l => l.Substring(19)).ToArray();

			// At full size the drag does not move the camera. After pinch 0.5 the size halves to
			// 1.78 and the same drag pans to x 0.19, and a far drag stays there. Pinch 0.01 stops
			// at 0.40 and pinch 100 returns to 3.56, centred again.
			Assert.Equal(new[] { "3.56 at (0.00, 0.00)", "3.56 at (0.00, 0.00)", "1.78 at (0.19, 0.00)", "1.78 at (0.19, 0.00)", "0.40 at (0.19, 0.00)", "3.56 at (0.00, 0.00)" }, cameras);
		}
	}

	[Fact]
	public void ThePipetteTakesARegionsColourForTheNextFillUntilACellIsPicked()
	{
		using (var game = CollectionMenuTests.Consented())
		{
			// Cell 2 fills region one with #FFD700 and the pipette then takes that colour, so
			// ColorImage changes from transparent to #FFD700 and B is filled with it. Picking cell
			// 1 turns the pipette off, drops its colour to alpha 0, fills the background with
			// #FFA500 and leaves Cell1 as the only toggle on.
			var trees = Trees(game.Run(With(Cell(2), A, "toggle Pipet", "tree", "toggle Pipet", A, "wait 1", "tree", B, Cell(1), Background, "tree")));

			Assert.Contains("ColorImage image #FFFFFF00", trees[0]);
			Assert.Contains("ColorImage image #FFD700FF", trees[1]);
			Assert.Equal("#FFD700FF,#FFFFFFFF,#F0EDF4FF", Regions(trees[1]));
			Assert.Equal("#FFD700FF,#FFD700FF,#FFA500FF", Regions(trees[2]));
			Assert.Contains("Pipet toggle off\n        CheckMark image #FFFFFFFF\n        ColorImage image #FFD70000\n", trees[2]);
			Assert.Contains("Cell1 toggle on\n", trees[2]);
			Assert.Single(trees[2].Split('\n'), l => l.EndsWith("toggle on"));
		}
	}

	[Fact]
	public void PalettesWrapAreListedAndEveryFourthButTheFirstIsLockedUntilUnlocked()
	{
		// The run starts on palette 3 with the pref key PalleteButton16, which must come out
		// renamed to PalleteButton_pal16 with its value kept.
		using (var game = CollectionMenuTests.Consented(new Dictionary<string, object> { ["PalleteButton16"] = 1, ["CURRENT_PALLETE"] = 3 }))
		{
			// Trees: 0 on Sunset; 1 on Candy, locked, so its cells are dimmed and BottomLocker
			// shows; 2 on Spring; 3 the list of five palettes; 4 after picking entry 2, Forest; 5
			// after three steps back, which wrap round to Candy, and its unlock; 6 after TmpFunc.
			var trees = Trees(game.Run(With("tree", "click Palettes OnNextPalleteButtonClick", "tree", "click Palettes OnNextPalleteButtonClick", "tree",
				"click PalettesPanel ActivatePalleteList", "tree", "click PaletteList/2 OnPointerClick", "wait 0.5", "tree", "click Palettes OnPrevPalleteButtonClick",
				"click Palettes OnPrevPalleteButtonClick", "click Palettes OnPrevPalleteButtonClick", "click Palettes UnlockCurrentPallete", "tree", "click ColoringTemplate TmpFunc", "tree")));

			Assert.Contains("PrevName text \"Forest\"\n      CurrentName text \"Sunset\"\n      NextName text \"Candy\"", trees[0]);
			Assert.Contains("PaletteCells alpha 1\n", trees[0]);
			Assert.Contains("CurrentName text \"Candy\"", trees[1]);
			Assert.Contains("PaletteCells alpha 0.5\n        Cell0 toggle on\n          Color image #FFB6C1FF", trees[1]);
			Assert.Contains("BottomLocker alpha 1", trees[1]);
			Assert.Contains("PrevName text \"Candy\"\n      CurrentName text \"Spring\"", trees[2]);
			Assert.Contains("BottomLocker alpha 0", trees[2]);
			Assert.Contains("Palette4 alpha 0.5\n", trees[3]);
			Assert.Contains("Name text \"Sea\"\n", trees[3]);
			Assert.Equal(5, trees[3].Split('\n').Count(l => l.Trim().StartsWith("Palette") && char.IsDigit(l.Trim()[7])));
			Assert.DoesNotContain("PalettesPanel", trees[4]);
			Assert.Contains("CurrentName text \"Forest\"", trees[4]);
			Assert.Contains("CurrentName text \"Candy\"", trees[5]);
			Assert.Contains("BottomLocker alpha 0", trees[5]);
			Assert.Contains("TextureBackground", trees[6]);
			Assert.DoesNotContain("TextureBackground", trees[5]);

			var prefs = game.Prefs;
			Assert.Equal(4, prefs["CURRENT_PALLETE"].GetInt32());
			Assert.Equal(1, prefs["PalleteButton_pal5"].GetInt32());
			Assert.Equal(1, prefs["PalleteButton_pal16"].GetInt32());
			Assert.False(prefs.ContainsKey("PalleteButton16"));
		}
	}

	static SVGImporter.SVGLayer Layer(params float[] square)
	{
		// Builds a one-shape layer that covers the square from (square[0], square[1]) to
		// (square[2], square[3]) with two triangles sharing vertices 0 and 2.
		var v = new[] { new Vector2(square[0], square[1]), new Vector2(square[2], square[1]), new Vector2(square[2], square[3]), new Vector2(square[0], square[3]) };
		return new SVGImporter.SVGLayer { shapes = new[] { new SVGImporter.SVGShape { vertices = v, triangles = new[] { 0, 1, 2, 0, 2, 3 } } } };
	}

	[Fact]
	public void HitTestingFindsTheTopmostLayerAndMissesOutside()
	{
		var cc = new ColorusController();
		var layers = new[] { Layer(0, 0, 2, 2), Layer(1, 1, 3, 3) };

		// Where the squares overlap, the later layer, index 1, wins; a miss or null layers give
		// -1. PointInTriangle counts a point on a collapsed triangle's vertex, or on an edge, as
		// inside.
		Assert.Equal(1, cc.GetHighestLayerAtPoint(layers, new Vector2(1.5f, 1.5f)));
		Assert.Equal(0, cc.GetHighestLayerAtPoint(layers, new Vector2(0.5f, 0.5f)));
		Assert.Equal(-1, cc.GetHighestLayerAtPoint(layers, new Vector2(5f, 5f)));
		Assert.Equal(-1, cc.GetHighestLayerAtPoint(null, new Vector2()));
		Assert.True(cc.PointInTriangle(new Vector2(1, 1), new Vector2(1, 1), new Vector2(1, 1), new Vector2(1, 1)));
		Assert.False(cc.PointInTriangle(new Vector2(1, 2), new Vector2(1, 1), new Vector2(1, 1), new Vector2(1, 1)));
		Assert.True(cc.PointInTriangle(new Vector2(1, 0), new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2)));
	}

	[Fact]
	public void ANewMoveAfterUndoDropsTheRedoTail()
	{
		// Three moves and two undos leave the caret after move 0, so adding move 3 drops moves 1
		// and 2, leaving layers 0 and 3 with carretPos 2.
		var track = new ColorsList();
		track.AddMove(0, new Vector2(), Color.white);
		track.AddMove(1, new Vector2(), Color.black);
		track.AddMove(2, new Vector2(), Color.white);
		track.DecreaseCarretPos();
		track.DecreaseCarretPos();

		track.AddMove(3, Vector2.one, Color.black);

		Assert.Equal(new[] { 0, 3 }, track.moves.Select(m => m.layer));
		Assert.Equal(2, track.carretPos);
		Assert.Equal(3, track.DecreaseCarretPos().layer);
		Assert.Equal(3, track.IncreaseCarretPos().layer);
	}
}
