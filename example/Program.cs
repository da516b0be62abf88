// The host: plays the part of the player's finger and the screen.
// dotnet run --project example -- SCENE [--ja] [--signed-in] < input.txt
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main(string[] args)
	{
		// Setup runs first because it registers the scenes that LoadLevel looks up; the flags may
		// stand anywhere, but the scene name is taken only from the first argument.
		Setup(Directory.GetCurrentDirectory(), Array.IndexOf(args, "--ja") >= 0, Array.IndexOf(args, "--signed-in") >= 0);
		Application.LoadLevel(args.Length > 0 ? args[0] : "Scene02Game");
		// Reads commands until the end of input, where ReadLine gives null.
		for (string line; (line = Console.ReadLine()) != null;) {
			Command(line);
		}
	}

	public static void Setup(string saveFolder, bool japanese, bool signedIn)
	{
		Screen.width = 640;
		Screen.height = 1136;
		Application.persistentDataPath = saveFolder;
		Application.systemLanguage = japanese ? SystemLanguage.Japanese : SystemLanguage.English;
		// A fixed seed makes every run with the same input repeat.
		UnityEngine.Random.InitState(1);
		if (signedIn) {
			PlayGamesPlatform.Instance.Authenticate(ok => Debug.Log("signed in to Play Games"));
		}
		Scenes.Register();
	}

	// One command a line; # starts a comment. Each finger command runs one frame.
	public static void Command(string line)
	{
		string[] w = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) {
			return;
		}
		// Words that are not numbers count as 0, so "down 10 x" presses at (10, 0).
		float[] n = Array.ConvertAll(w[1..], s => float.TryParse(s, out float f) ? f : 0);
		switch (w[0]) {
		case "frames":
			// A fractional count rounds up: "frames 2.5" runs three frames.
			for (int i = 0; i < n[0]; i++) {
				Engine.Frame();
			}
			break;
		case "down":
			Input.mousePosition = new Vector3(n[0], n[1]);
			Input.ButtonDown = true;
			Engine.Frame();
			break;
		case "move":
			Input.mousePosition = new Vector3(n[0], n[1]);
			Engine.Frame();
			break;
		case "up":
			Input.ButtonUp = true;
			// Lifting the finger also ends any pinch.
			Input.Touches = new Touch[0];
			Engine.Frame();
			break;
		case "pinch":
			Input.Touches = new[] { new Touch { position = new Vector2(n[0], n[1]) }, new Touch { position = new Vector2(n[2], n[3]) } };
			Engine.Frame();
			break;
		case "click":
			// A hidden button can't be tapped.
			Button button = GameObject.Find(w[1])?.GetComponent<Button>();
			if (button == null || !button.image.enabled) {
				Console.WriteLine("no button " + w[1]);
			} else {
				// The listeners run at once, without a frame; their effects show on the next
				// frame.
				button.onClick.Invoke();
			}
			break;
		case "show":
			Show();
			break;
		default:
			Console.WriteLine("unknown command: " + w[0]);
			break;
		}
	}

	// Every active object: name, position, and what the screen shows of it.
	static void Show()
	{
		foreach (GameObject go in Engine.Active()) {
			var parts = new List<string> { go.name, go.transform.position.ToString() };
			SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
			Image img = go.GetComponent<Image>();
			Text text = go.GetComponent<Text>();
			Camera cam = go.GetComponent<Camera>();
			LineRenderer line = go.GetComponent<LineRenderer>();
			if (sr != null || img != null) {
				// An object with both a SpriteRenderer and an Image is shown by its
				// SpriteRenderer.
				Color c = sr != null ? sr.color : img.color;
				parts.Add("sprite=" + (sr != null ? sr.sprite : img.sprite)?.name);
				if (!(sr != null ? sr.enabled : img.enabled)) {
					parts.Add("hidden");
				}
				// White and opaque are the defaults, so only other values are printed.
				if (c.r != 1 || c.g != 1 || c.b != 1) {
					parts.Add(string.Format("tint={0},{1},{2}", c.r, c.g, c.b));
				}
				if (c.a != 1) {
					parts.Add("alpha=" + c.a.ToString("0.00"));
				}
			}
			if (text != null) {
				parts.Add("text=\"" + text.text.Replace("\n", "\\n") + "\"");
			}
			if (cam != null) {
				parts.Add("size=" + cam.orthographicSize.ToString("0.00"));
			}
			if (line != null) {
				parts.Add("line=" + string.Join(" ", line.positions));
			}
			if (go.GetComponent<Rigidbody2D>()?.isKinematic == true) {
				parts.Add("kinematic");
			}
			Vector3 s = go.transform.localScale;
			if (s.x != 1 || s.y != 1) {
				parts.Add(string.Format("scale=({0:0.00}, {1:0.00})", s.x, s.y));
			}
			Console.WriteLine(string.Join(" ", parts));
		}
	}
}
