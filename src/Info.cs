using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public enum AchievementKind
{
	TileDrawn,
	WholeTileDrawn,
	PureLevels,
	LevelsComplete,
	PageComplete,
	AllPagesComplete,
	AllAchievsTaken
}

public enum TileType
{
	Open,
	Hidden
}

public enum ShapeType
{
	Line,
	Arc,
	Bezier
}

/// <summary>
/// Static game data read from Resources "info": the demo level, the pages, the levels and the
/// achievements. Init must run after Strings.Init, because titles and descriptions keep only the
/// languages known by then.
/// </summary>
public class Info
{
	public static List<LevelInfo> levels;
	public static List<PageInfo> pages;
	public static List<AchievementInfo> achievements;
	public static LevelInfo demoLevel;

	public static void Init()
	{
		TextAsset textAsset = Resources.Load<TextAsset>("info");
		JSONNode node = JSON.Parse(textAsset.ToString());

		demoLevel = ParseLevel(node["demo"]);

		pages = new List<PageInfo>();
		for (int i = 0; i < node["pages"].Count; i++)
		{
			pages.Add(ParsePage(node["pages"][i]));
		}

		levels = new List<LevelInfo>();
		for (int i = 0; i < node["levels"].Count; i++)
		{
			levels.Add(ParseLevel(node["levels"][i]));
		}

		achievements = new List<AchievementInfo>();
		for (int i = 0; i < node["achievements"].Count; i++)
		{
			achievements.Add(ParseAchievement(node["achievements"][i]));
		}
	}

	public static LevelInfo GetLevelById(int id)
	{
		foreach (LevelInfo level in levels)
		{
			if (level.id == id)
			{
				return level;
			}
		}
		return null;
	}

	public static PageInfo GetPageById(int id)
	{
		foreach (PageInfo page in pages)
		{
			if (page.id == id)
			{
				return page;
			}
		}
		return null;
	}

	private static LevelInfo ParseLevel(JSONNode node)
	{
		LevelInfo level = new LevelInfo();
		level.id = node["id"].AsInt;
		level.width = node["width"].AsInt;
		level.height = node["height"].AsInt;
		level.color = (string)node["color"];

		level.tiles = new List<TileInfo>();
		for (int i = 0; i < node["tiles"].Count; i++)
		{
			level.tiles.Add(ParseTile(node["tiles"][i]));
		}
		return level;
	}

	private static TileInfo ParseTile(JSONNode node)
	{
		TileInfo tile = new TileInfo();
		tile.type = ParseEnum<TileType>(node["type"]);

		tile.shapes = new List<ShapeInfo>();
		for (int i = 0; i < node["shapes"].Count; i++)
		{
			tile.shapes.Add(ParseShape(node["shapes"][i]));
		}
		return tile;
	}

	private static ShapeInfo ParseShape(JSONNode node)
	{
		ShapeInfo shape = null;

		switch (ParseEnum<ShapeType>(node["type"]))
		{
		case ShapeType.Line:
			LineShapeInfo line = new LineShapeInfo();
			line.pos1 = ParseVector2(node["pos1"]);
			line.pos2 = ParseVector2(node["pos2"]);
			shape = line;
			break;
		case ShapeType.Arc:
			ArcShapeInfo arc = new ArcShapeInfo();
			arc.center = ParseVector2(node["center"]);
			arc.radius = ParseVector2(node["radius"]);
			arc.fromAngle = node["fromAngle"].AsFloat;
			arc.toAngle = node["toAngle"].AsFloat;
			shape = arc;
			break;
		case ShapeType.Bezier:
			BezierShapeInfo bezier = new BezierShapeInfo();
			bezier.pos1 = ParseVector2(node["pos1"]);
			bezier.pos2 = ParseVector2(node["pos2"]);
			bezier.pos3 = ParseVector2(node["pos3"]);
			bezier.pos4 = ParseVector2(node["pos4"]);
			shape = bezier;
			break;
		}
		return shape;
	}

	private static PageInfo ParsePage(JSONNode node)
	{
		PageInfo page = new PageInfo();
		page.id = node["id"].AsInt;
		page.title = new LocalizedString(node["title"]);
		page.description = new LocalizedString(node["description"]);
		page.color = (string)node["color"];
		page.starsRequired = node["starsRequired"].AsInt;
		page.animation = (string)node["animation"];

		page.notes = new int[node["notes"].Count];
		for (int i = 0; i < page.notes.Length; i++)
		{
			page.notes[i] = node["notes"][i].AsInt;
		}
		return page;
	}

	private static AchievementInfo ParseAchievement(JSONNode node)
	{
		AchievementInfo achievement = new AchievementInfo();
		achievement.id = (string)node["id"];
		achievement.kind = ParseEnum<AchievementKind>(node["kind"]);
		achievement.param = node["param"].AsInt;
		achievement.title = new LocalizedString(node["title"]);
		achievement.description = new LocalizedString(node["description"]);
		achievement.image = (string)node["image"];
		achievement.color = (string)node["color"];
		achievement.vkPhoto = (string)node["vkPhoto"];
		return achievement;
	}

	/// <summary>
	/// A position written as [x, y].
	/// </summary>
	private static Vector2 ParseVector2(JSONNode node)
	{
		return new Vector2(node[0].AsFloat, node[1].AsFloat);
	}

	/// <summary>
	/// Matches the member name exactly; an unknown name throws, so a typo in the data stops loading.
	/// </summary>
	private static T ParseEnum<T>(JSONNode node)
	{
		return (T)System.Enum.Parse(typeof(T), (string)node);
	}
}

/// <summary>
/// A grid of width by height tiles, listed row by row from the bottom row; color is one of
/// Settings.colorNames.
/// </summary>
public class LevelInfo
{
	public int id;
	public int width;
	public int height;
	public string color;
	public List<TileInfo> tiles;
}

/// <summary>
/// A page of levels. animation names its help prefab, and notes (1 to 8) are played in turn as its
/// tiles lock.
/// </summary>
public class PageInfo
{
	public int id;
	public LocalizedString title;
	public LocalizedString description;
	public string color;
	public int starsRequired;
	public string animation;
	public int[] notes;
}

public class TileInfo
{
	public TileType type;
	public List<ShapeInfo> shapes;
}

/// <summary>
/// Base of the shapes drawn on a tile; positions are in tile units, 0 to 1 from the tile's
/// bottom-left corner.
/// </summary>
public class ShapeInfo
{
	public ShapeType type;
}

public class LineShapeInfo : ShapeInfo
{
	public Vector2 pos1;
	public Vector2 pos2;

	public LineShapeInfo()
	{
		type = ShapeType.Line;
	}
}

/// <summary>
/// An elliptic arc, its angles in degrees counted anticlockwise from the x axis.
/// </summary>
public class ArcShapeInfo : ShapeInfo
{
	public Vector2 center;
	public Vector2 radius;
	public float fromAngle;
	public float toAngle;

	public ArcShapeInfo()
	{
		type = ShapeType.Arc;
	}
}

/// <summary>
/// A cubic curve from pos1 to pos4, with pos2 and pos3 its control points.
/// </summary>
public class BezierShapeInfo : ShapeInfo
{
	public Vector2 pos1;
	public Vector2 pos2;
	public Vector2 pos3;
	public Vector2 pos4;

	public BezierShapeInfo()
	{
		type = ShapeType.Bezier;
	}
}

/// <summary>
/// param is the tiles locked in one stroke for TileDrawn, the count for PureLevels and
/// LevelsComplete, the page id for PageComplete, otherwise 0.
/// </summary>
public class AchievementInfo
{
	public string id;
	public AchievementKind kind;
	public int param;
	public LocalizedString title;
	public LocalizedString description;
	public string image;
	public string color;
	public string vkPhoto;
}
