// The start's typed commands: wait, key, down, move, up, click and show. The start and the tests both run
// them through here.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Commands
{
	const float GlideStep = 0.2f;
	static Vector3 mouse;

	// Loads the scene and runs its first frame.
	public static void Begin()
	{
		Engine.Load(Scene.Build);
		Engine.Step();
	}

	// Runs one command; answers what show prints, else null.
	public static string Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return null;
		switch (words[0])
		{
			case "wait":
				for (int i = Mathf.RoundToInt(Number(words, 1) * 60); i > 0 && !Engine.quit; i--) Engine.Step();
				return null;
			case "key":
				Engine.keys.Add(words[1].ToLowerInvariant());
				Engine.Step();
				return null;
			case "down":
				MoveMouse(new Vector3(Number(words, 1), Number(words, 2), 0));
				Engine.mouseDown = true;
				Engine.Step();
				return null;
			case "move":
				var target = new Vector3(Number(words, 1), Number(words, 2), 0);
				Vector3 from = mouse, way = target - from;
				int steps = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(way.x * way.x + way.y * way.y) / GlideStep));
				for (int i = 1; i <= steps && !Engine.quit; i++)
				{
					MoveMouse(from + way * ((float)i / steps));
					Engine.Step();
				}
				return null;
			case "up":
				Engine.mouseUp = true;
				Engine.Step();
				return null;
			case "click":
				object value = words.Length > 2 ? int.Parse(words[2]) : null;
				Engine.Step();
				Object.FindObjectOfType<iGUI>().gameObject.SendMessage(words[1], value);
				return null;
			case "show":
				return Show();
			default:
				return "unknown command: " + words[0];
		}
	}

	static float Number(string[] words, int index) { return float.Parse(words[index], CultureInfo.InvariantCulture); }

	static void MoveMouse(Vector3 world)
	{
		mouse = world;
		Input.mousePosition = Camera.main.WorldToScreenPoint(world);
	}

	// What a player would see and hear.
	public static string Show()
	{
		var text = new StringBuilder();
		Transform ui = GameObject.Find("UI").transform;
		text.AppendLine("screens: " + string.Join(" ", ui.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
			text.AppendLine("label " + Path(label.transform) + ": " + label.text);
		foreach (UIButton button in Object.FindObjectsOfType<UIButton>())
			text.AppendLine("button " + Path(button.transform) + ": " + button.normalSprite);
		foreach (UIProgressBar bar in Object.FindObjectsOfType<UIProgressBar>())
			text.AppendLine("bar " + Path(bar.transform) + ": " + bar.value.ToString("0.00", CultureInfo.InvariantCulture));
		foreach (UITexture picture in Object.FindObjectsOfType<UITexture>())
			text.AppendLine("picture " + Path(picture.transform) + ": " + (picture.mainTexture == null ? "none" : picture.mainTexture.name));
		foreach (SpriteRenderer sprite in Object.FindObjectsOfType<SpriteRenderer>())
			text.AppendLine("sprite " + Path(sprite.transform) + ": " + sprite.sprite?.name + " at " + sprite.transform.position + " " + sprite.color);
		AudioSource music = Object.FindObjectOfType<Game>().sfxMusic;
		text.AppendLine("music: " + (music.isPlaying ? music.clip.name : "off"));
		text.Append("time scale: " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
		return text.ToString();
	}

	static string Path(Transform t)
	{
		return t.parent is null || t.parent.name == "UI" ? t.name : Path(t.parent) + "/" + t.name;
	}
}
