using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game through the start (Player) with a fresh PlayerPrefs folder, captures what it
/// prints, and fails the test on any exception the game threw.
/// </summary>
public class GameHarness : IDisposable
{
	public readonly Player player = new Player();
	public readonly string dataPath;
	StringWriter output;

	public GameHarness(bool debug = false, int width = 1536, int height = 2048, string dataPath = null)
	{
		this.dataPath = dataPath ?? Directory.CreateTempSubdirectory("prefs").FullName;
		Boot(debug, width, height);
	}

	static readonly Dictionary<FieldInfo, object> initialStatics = new Dictionary<FieldInfo, object>();

	/// <summary>The game's statics as they are when it is loaded, taken before any game runs.</summary>
	static GameHarness()
	{
		foreach (Type type in typeof(App).Assembly.GetTypes().Where(t => !t.Name.Contains('<')))
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
			}
		}
	}

	/// <summary>A new start of the program: no objects, and the game's statics as when it was loaded.</summary>
	public void Boot(bool debug = false, int width = 1536, int height = 2048)
	{
		Engine.Reset();
		foreach (KeyValuePair<FieldInfo, object> pair in initialStatics)
		{
			object value = pair.Value is System.Collections.IList && !(pair.Value is Array) ? Activator.CreateInstance(pair.Value.GetType(), pair.Value) : pair.Value;
			pair.Key.SetValue(null, value);
		}
		Engine.persistentDataPath = dataPath;
		output = new StringWriter();
		Engine.output = output;
		player.Boot(debug, width, height);
	}

	/// <summary>Runs the commands and gives what they printed.</summary>
	public string Run(params string[] commands)
	{
		int start = output.GetStringBuilder().Length;
		foreach (string command in commands) player.Execute(command);
		return output.ToString().Substring(start);
	}

	public string Printed { get { return output.ToString(); } }

	public GameObject Find(string name)
	{
		return Engine.AllObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
	}

	public T Get<T>(string name) where T : Component
	{
		return Engine.FindComponent<T>(Find(name));
	}

	public string Text(string name) { return Get<Text>(name).text; }

	/// <summary>Screen points of a stroke along one shape of a tile of the level shown.</summary>
	public static Vector2[] ShapeStroke(LevelInfo level, int tileIndex, ShapeInfo shape)
	{
		float gameScale = Mathf.Round((float)Screen.width / 1536f / ((float)Screen.height / 2048f) * 100) / 100 * 2;
		int size = Game.fieldSize / Mathf.Max(level.width, level.height);
		int col = tileIndex % level.width, row = tileIndex / level.width;
		float tileX = (-(level.width * size) / 2 + size / 2 + size * col) / 100f;
		float tileY = (-(level.height * size) / 2 + size / 2 + size * row) / 100f;
		List<Vector2> points = new List<Vector2>();
		for (int i = 0; i <= 40; i++)
		{
			float t = i / 40f;
			Vector2 p;
			if (shape is LineShapeInfo)
			{
				LineShapeInfo line = (LineShapeInfo)shape;
				p = Vector2.Lerp(line.pos1, line.pos2, t);
			}
			else if (shape is ArcShapeInfo)
			{
				ArcShapeInfo arc = (ArcShapeInfo)shape;
				float angle = (arc.fromAngle + (arc.toAngle - arc.fromAngle) * t) * Mathf.Deg2Rad;
				p = new Vector2(arc.center.x + arc.radius.x * Mathf.Cos(angle), arc.center.y + arc.radius.y * Mathf.Sin(angle));
			}
			else
			{
				BezierShapeInfo b = (BezierShapeInfo)shape;
				float u = 1 - t;
				p = b.pos1 * (u * u * u) + b.pos2 * (3 * u * u * t) + b.pos3 * (3 * u * t * t) + b.pos4 * (t * t * t);
			}
			float worldX = ((p.x * size - size / 2f) / 100f + tileX) * gameScale;
			float worldY = ((p.y * size - size / 2f) / 100f + tileY) * gameScale;
			points.Add(new Vector2(worldX * 100 + Screen.width / 2f, worldY * 100 + Screen.height / 2f));
		}
		return points.ToArray();
	}

	public static string StrokeCommand(Vector2[] points)
	{
		return "stroke " + string.Join(" ", points.Select(p => p.x.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + "," + p.y.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture)));
	}

	/// <summary>Draws every shape of every hidden tile, one stroke a shape.</summary>
	public void DrawHiddenTiles(LevelInfo level)
	{
		for (int i = 0; i < level.tiles.Count; i++)
		{
			if (level.tiles[i].type != TileType.Hidden) continue;
			foreach (ShapeInfo shape in level.tiles[i].shapes) Run(StrokeCommand(ShapeStroke(level, i, shape)));
		}
	}

	public void Dispose()
	{
		List<Exception> thrown = Engine.exceptions.ToList();
		Engine.Reset();
		Engine.output = Console.Out;
		if (thrown.Count > 0) throw new Exception("The game threw: " + thrown[0]);
	}
}
