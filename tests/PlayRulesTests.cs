using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the play jobs rest on: drawing comparison, shape sampling, the win check, level and page order, the offers.</summary>
public class PlayRulesTests
{
	static Profile P { get { return ProfilesManager.currentProfile; } }

	/// <summary>A 10x10 tile's pixels painted in rows [from, to), columns [0, width).</summary>
	static Color32[] Rows(int from, int to, int width = 10)
	{
		Color32[] pixels = new Color32[100];
		for (int y = from; y < to; y++) for (int x = 0; x < width; x++) pixels[y * 10 + x] = new Color32(255, 255, 255, 255);
		return pixels;
	}

	[Fact]
	public void ComparePixelsWeighsCoverageAgainstThePath()
	{
		using (new GameHarness())
		{
			Tile.size = 10;
			Tile sample = new GameObject("sample").AddComponent<Tile>();
			sample.pixels = Rows(5, 6);
			sample.path = Enumerable.Range(0, 10).Select(x => new Vector2(x + 0.5f, 5)).ToList();
			DrawTile draw = new GameObject("draw").AddComponent<DrawTile>();
			draw.sampleTile = sample;
			Func<Color32[], string> compare = pixels =>
			{
				float shape, path;
				draw.pixels = pixels;
				draw.ComparePixels(out shape, out path);
				return string.Format("{0:0.000} {1:0.0} {2} {3}", shape, path, draw.needClear, draw.isWholeDrawn);
			};
			Assert.Equal("1.000 1.0 False False", compare(Rows(5, 6)));
			// Too little is not judged yet; too much, off the path and the whole tile ask for Clear.
			Assert.Equal("0.250 0.5 False False", compare(Rows(5, 6, 5)));
			Assert.Equal("0.037 1.0 True False", compare(Rows(4, 7)));
			Assert.Equal("0.000 0.0 True False", compare(Rows(8, 9)));
			Assert.Equal("0.001 1.0 True True", compare(Rows(0, 10)));
			// Hard judges the path by its own threshold, not Easy's.
			Settings.difficulty = Difficulty.Hard;
			Settings.easyPathAccuracy = 1.01f;
			Assert.Equal("1.000 1.0 False False", compare(Rows(5, 6)));
		}
	}

	[Fact]
	public void TilesSampleLinesArcsAndBeziersByLength()
	{
		using (new GameHarness())
		{
			Tile.size = 100;
			Tile.brushSize = 50;
			Tile.brushDistance = 5;
			Func<ShapeInfo, List<Vector2>> sample = shape =>
			{
				Tile tile = new GameObject("tile").AddComponent<Tile>();
				tile.info = new TileInfo { type = TileType.Open, shapes = new List<ShapeInfo> { shape } };
				Engine.RunFrame();
				return tile.path;
			};
			// A line every 5 px; the end at x = 100 lies outside the tile.
			List<Vector2> line = sample(new LineShapeInfo { pos1 = new Vector2(0, 0.5f), pos2 = new Vector2(1, 0.5f) });
			Assert.Equal(19, line.Count);
			Assert.Equal(new Vector2(95, 50), line[18]);
			// An arc by its larger radius: 40 * pi / 5 = 25 steps, both ends drawn.
			List<Vector2> arc = sample(new ArcShapeInfo { center = new Vector2(0.5f, 0.5f), radius = new Vector2(0.4f, 0.2f), fromAngle = 0, toAngle = 180 });
			Assert.Equal(26, arc.Count);
			Assert.True(Vector2.Distance(new Vector2(90, 50), arc[0]) < 0.01f && Vector2.Distance(new Vector2(10, 50), arc[25]) < 0.01f);
			Vector2[] points = { new Vector2(10, 10), new Vector2(10, 90), new Vector2(90, 90), new Vector2(90, 10) };
			Bezier bezier = new Bezier(points);
			float length = bezier.GetLength();
			// The curve's true length is 160.
			Assert.InRange(length, 159.5f, 160.5f);
			List<Vector2> curve = sample(new BezierShapeInfo { pos1 = points[0] * 0.01f, pos2 = points[1] * 0.01f, pos3 = points[2] * 0.01f, pos4 = points[3] * 0.01f });
			Assert.Equal(Mathf.RoundToInt(length / 5), curve.Count);
			Assert.True(Vector2.Distance(points[3], curve[curve.Count - 1]) < 0.01f);
			// Evenly spaced along the curve, not along its parameter.
			for (int i = 1; i < curve.Count; i++) Assert.InRange(Vector2.Distance(curve[i - 1], curve[i]), 4.8f, 5.05f);
			Assert.Equal(points[0], bezier.GetPointByLength(-1));
			Assert.Equal(points[3], bezier.GetPointByLength(length + 1));
			Bezier straight = new Bezier(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(3, 0) });
			Assert.Equal(3f, straight.GetLength(), 3);
			Assert.Equal(1.5f, straight.GetPointByLength(1.5f).x, 3);
		}
	}

	[Fact]
	public void WinNeedsEveryHiddenTileLocked()
	{
		using (GameHarness g = new GameHarness())
		{
			g.Run("wait 2");
			P.SetPageHelpShown(1);
			PlayTests.ToLevel(g, 1);
			List<Tile> tiles = Game.instance.tiles;
			tiles[0].Lock();
			tiles[1].Lock();
			// Tile 3 is neither locked nor drawn.
			Assert.DoesNotContain("sound_open", g.Run("stroke 300,1300 400,1300", "wait 2"));
			Assert.False(P.IsLevelComplete(1));
			tiles[3].Lock();
			Assert.Contains("sound_open", g.Run("stroke 300,1300 400,1300", "wait 2"));
			Assert.True(P.IsLevelComplete(1));
		}
	}

	[Fact]
	public void EachDifficultyLocksTilesByItsOwnPathThreshold()
	{
		using (GameHarness g = PlayTests.Level1())
		{
			// Easy's threshold is out of reach; Normal's own is met by drawing along the shapes.
			Settings.difficulty = Difficulty.Normal;
			Settings.easyPathAccuracy = 1.01f;
			Assert.Contains("sound_open", PlayTests.Draw(g, 1));
		}
	}

	[Fact]
	public void NextLevelWrapsRoundAndPagesUnlockByStars()
	{
		using (GameHarness g = new GameHarness())
		{
			g.Run("wait 2");
			P.currentLevelId = 49;
			Assert.Equal(50, P.nextLevelId);
			P.currentLevelId = 98;
			Assert.Equal(1, P.nextLevelId);
			Assert.True(P.IsPageUnlocked(1));
			P.starsCount = 9;
			Assert.False(P.IsPageUnlocked(2));
			P.starsCount = 10;
			Assert.True(P.IsPageUnlocked(2));
		}
	}

	[Fact]
	public void DifficultyOffersFireOnlyAtTheirThresholds()
	{
		using (GameHarness g = new GameHarness())
		{
			g.Run("wait 2");
			P.SetPageHelpShown(1);
			Func<int, string> clears = n => g.Run(Enumerable.Repeat(PlayTests.ClearClick, n).Concat(new[] { "wait 1", "screen" }).ToArray());
			Func<int, string> start = pure =>
			{
				P.pureLevelsCount = pure;
				App.ShowScene(SceneType.Level);
				return g.Run("wait 1", "screen");
			};
			P.pureLevelsCount = 4;
			Assert.DoesNotContain("DifficultyWindow", PlayTests.ToLevel(g, 1));
			Assert.Contains("doing great", start(5));
			Assert.DoesNotContain("DifficultyWindow", start(6));
			Assert.DoesNotContain("DifficultyWindow", clears(4));
			Assert.Contains("tricky", clears(1));
			g.Run(PlayTests.Close, "wait 1");
			// Not again on the tenth clear, nor on another level.
			Assert.DoesNotContain("DifficultyWindow", clears(5));
			start(0);
			Assert.DoesNotContain("DifficultyWindow", clears(5));
			P.difficultyReduceShown = false;
			P.difficultyIncreaseShown = false;
			Settings.difficulty = Difficulty.Easy;
			start(0);
			Assert.DoesNotContain("DifficultyWindow", clears(5));
			// Only the fifth clear itself offers.
			Settings.difficulty = Difficulty.Normal;
			Assert.DoesNotContain("DifficultyWindow", clears(1));
			Settings.difficulty = Difficulty.Hard;
			Assert.DoesNotContain("DifficultyWindow", start(9));
		}
	}
}
