// The start: what Unity's player does with the first scene, and no more. It makes the root objects
// App, WindowsManager (with UIScaler), SoundManager and TouchManager beside the scene Loader, runs
// frames, and reads the player's commands (see README.md). Tests boot the game through this class.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Player
{
	const float StrokeStep = 20f;
	// A tap takes a few frames: no one taps twice in two frames, the time a sound takes to load.
	const float TapTime = 0.1f;

	public static int Main(string[] args)
	{
		bool debug = args.Contains("--debug");
		int sizeIndex = Array.IndexOf(args, "--size");
		int width = 1536, height = 2048;
		if (sizeIndex >= 0 && sizeIndex + 1 < args.Length)
		{
			string[] size = args[sizeIndex + 1].Split('x');
			width = int.Parse(size[0]);
			height = int.Parse(size[1]);
		}
		Player player = new Player();
		player.Boot(debug, width, height);
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			player.Execute(line);
		}
		return 0;
	}

	public void Boot(bool debug = false, int width = 1536, int height = 2048)
	{
		Engine.SetScreen(width, height);
		// The first scene: the loading screen, with the objects that live through every scene.
		UnityEngine.SceneManagement.SceneManager.LoadScene("Loader");
		new GameObject("App").AddComponent<App>().isDebug = debug;
		GameObject windowsManager = new GameObject("WindowsManager");
		windowsManager.AddComponent<WindowsManager>();
		windowsManager.AddComponent<UIScaler>();
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("TouchManager").AddComponent<TouchManager>();
		Engine.RunFrame();
	}

	/// <summary>Runs one command line: click, stroke, key, wait or screen.</summary>
	public void Execute(string line)
	{
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		switch (words[0])
		{
			case "click":
				if (words.Length == 3) Click(words[1], words[2]);
				else Engine.Print("Usage: click NAME METHOD");
				break;
			case "stroke":
				Stroke(words.Skip(1).Select(ParsePoint).ToArray());
				break;
			case "key":
				Engine.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]), words[2] == "down");
				Engine.RunFrame();
				break;
			case "wait":
				Engine.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "screen":
				Screen();
				break;
			default:
				Engine.Print("Unknown command: " + words[0]);
				break;
		}
	}

	static Vector2 ParsePoint(string word)
	{
		string[] xy = word.Split(',');
		return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
	}

	/// <summary>Calls the public method on the active object, or the nearest of its parents that has it, as the object's button would.</summary>
	public void Click(string name, string method)
	{
		GameObject target = Engine.AllObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		if (target == null)
		{
			Engine.Print("No active object " + name);
			return;
		}
		Selectable button = Engine.FindComponent<Selectable>(target);
		if (button != null && !button.interactable)
		{
			Engine.Print(name + " is not interactable");
			return;
		}
		for (Transform t = target.transform; t != null; t = t.parent)
		{
			foreach (Component c in Engine.Components(t.gameObject))
			{
				MethodInfo info = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
				if (info != null && info.GetParameters().All(p => p.HasDefaultValue))
				{
					Engine.Guard(() => info.Invoke(c, info.GetParameters().Select(p => p.DefaultValue).ToArray()));
					Engine.RunSeconds(TapTime);
					return;
				}
			}
		}
		Engine.Print("No method " + method + " on " + name);
	}

	/// <summary>Presses at the first point, moves through the rest at most 20 px a frame, holds half a second, releases.</summary>
	public void Stroke(params Vector2[] points)
	{
		if (points.Length == 0) return;
		Engine.SetPointer(points[0].x, points[0].y);
		Engine.SetButton(true);
		Engine.RunFrame();
		Vector2 from = points[0];
		foreach (Vector2 to in points.Skip(1))
		{
			int steps = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(from, to) / StrokeStep));
			for (int i = 1; i <= steps; i++)
			{
				Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
				Engine.SetPointer(p.x, p.y);
				Engine.RunFrame();
			}
			from = to;
		}
		Engine.RunSeconds(0.5f);
		Engine.SetButton(false);
		Engine.RunFrame();
	}

	/// <summary>Prints the scene's name, the open windows and every visible Text.</summary>
	public void Screen()
	{
		Engine.Print("Scene: " + Engine.sceneName);
		var windows = Engine.AllObjects().Where(o => o.activeInHierarchy && Engine.FindComponent<Window>(o) != null).Select(o => o.name);
		Engine.Print("Windows: " + string.Join(", ", windows));
		foreach (GameObject o in Engine.AllObjects().Where(o => o.activeInHierarchy))
		{
			Text text = Engine.FindComponent<Text>(o);
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text) && text.color.a * text.fadeAlpha > 0.01f)
			{
				Engine.Print("  " + o.name + ": " + text.text);
			}
		}
	}
}
