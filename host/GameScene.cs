/*
 * Does the engine's part of starting the game: sets up what the Unity scene held (the camera and the
 * objects that carry the game's systems and MenuManager), then runs frames of 1/60 s on a 1024x768
 * screen and feeds them the commands of the host: wait, click, hold, key, type and show.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class GameScene
{
	public const float FRAME_TIME = 1f / 60f;
	
	/// <summary>
	/// Sets up the scene as Unity loaded it: every object is built inactive and then activated, so
	/// each Awake sees all the components of the scene, and the Starts run on the first frame.
	/// </summary>
	public static void Create(string dataPath, string serverURL)
	{
		Engine.Reset();
		Application.persistentDataPath = dataPath;
		System.IO.Directory.CreateDirectory(dataPath);
		if (serverURL != null) GlobalData.ServerURL = serverURL;
		
		GameObject cameraObject = NewObject("Main Camera");
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 2.5f;
		cameraObject.transform.position = new Vector3(0f, 0f, -10f);
		
		GameObject systems = NewObject("GameManager");
		systems.AddComponent<TimerSystem>();
		systems.AddComponent<InputSystem>();
		systems.AddComponent<GameManager>();
		systems.AddComponent<AudioManager>();
		systems.AddComponent<Database>();
		systems.AddComponent<FacebookSystem>();
		systems.AddComponent<AdvertSystem>();
		systems.AddComponent<InAppPurchaseSystem>();
		
		GameObject editor = NewObject("LevelEditorManager");
		editor.AddComponent<LevelEditorManager>();
		editor.AddComponent<LevelEditorMenu>();
		
		GameObject menus = NewObject("MenuManager");
		menus.AddComponent<MenuManager>();
		
		cameraObject.SetActive(true);
		systems.SetActive(true);
		editor.SetActive(true);
		menus.SetActive(true);
	}
	
	private static GameObject NewObject(string name)
	{
		GameObject obj = new GameObject(name);
		obj.SetActive(false);
		return obj;
	}
	
	public static void Wait(float seconds)
	{
		int frames = Mathf.RoundToInt(seconds / FRAME_TIME);
		for (int i = 0; i < frames && !Application.QuitRequested; i++) Engine.Step(FRAME_TIME);
	}
	
	/// <summary>
	/// Presses the mouse at a pixel (origin bottom left) for one frame, holds it for the given
	/// time, then releases it for one frame.
	/// </summary>
	public static void Press(Vector3 pixel, float holdSeconds)
	{
		Input.SetMouse(pixel, true);
		Engine.Step(FRAME_TIME);
		Wait(holdSeconds);
		Input.SetMouse(pixel, false);
		Engine.Step(FRAME_TIME);
	}
	
	public static void Key(KeyCode key)
	{
		Input.SetKey(key, true);
		Engine.Step(FRAME_TIME);
		Input.SetKey(key, false);
		Engine.Step(FRAME_TIME);
	}
	
	public static void Type(string text)
	{
		Input.AddInputString(text.Replace("\\n", "\n").Replace("\\b", "\b"));
		Engine.Step(FRAME_TIME);
	}
	
	/// <summary>
	/// The objects a player could see: active, and drawn by an enabled renderer or a text that is
	/// not empty or transparent.
	/// </summary>
	public static List<GameObject> VisibleObjects()
	{
		List<GameObject> visible = new List<GameObject>();
		foreach (GameObject obj in Engine.Objects)
		{
			if (!obj.activeInHierarchy) continue;
			TextMesh text = obj.GetComponent<TextMesh>();
			if (text != null ? !string.IsNullOrEmpty(text.text) && text.color.a > 0f : obj.renderer != null && obj.renderer.enabled)
				visible.Add(obj);
		}
		return visible;
	}
	
	/// <summary>
	/// The screen pixel of the centre of the index-th visible object with the name, or null.
	/// </summary>
	public static Vector3? PixelOf(string name, int index)
	{
		foreach (GameObject obj in VisibleObjects())
		{
			if (obj.name != name) continue;
			if (index-- == 0) return Camera.main.WorldToScreenPoint(obj.transform.position);
		}
		return null;
	}
	
	public static string Show()
	{
		StringBuilder show = new StringBuilder();
		MenuManager manager = MenuManager.Instance;
		show.AppendLine("menu: " + (manager == null ? string.Empty : manager.CurrentMenuName) +
			"  popup: " + (manager == null ? string.Empty : manager.CurrentPopupName) +
			"  state: " + (GameManager.Instance == null ? string.Empty : GameManager.Instance.CurrentGameState.ToString()));
		List<string> names = new List<string>();
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (GameObject obj in VisibleObjects())
		{
			TextMesh text = obj.GetComponent<TextMesh>();
			if (text != null)
				show.AppendLine("text " + obj.name + ": " + text.text.Replace("\n", "\\n"));
			else if (counts.ContainsKey(obj.name)) counts[obj.name]++;
			else
			{
				counts[obj.name] = 1;
				names.Add(obj.name);
			}
		}
		// Each name once, in the order first seen, with its count when there are several.
		show.AppendLine("objects: " + string.Join(", ", names.ConvertAll(name => counts[name] > 1 ? name + " x" + counts[name] : name)));
		return show.ToString();
	}
	
	/// <summary>
	/// Runs one command line of the host; returns what it prints, or an empty string.
	/// </summary>
	public static string Run(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return string.Empty;
		switch (words[0])
		{
		case "wait":
			Wait(Number(words[1]));
			return string.Empty;
		case "click":
			if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
			{
				Press(new Vector3(x, y, 0f), 0f);
				return string.Empty;
			}
			// A name may hold spaces; a last word that is a number is the index.
			int index = 0;
			int nameWords = words.Length - 1;
			if (nameWords > 1 && int.TryParse(words[words.Length - 1], out index)) nameWords--;
			string name = string.Join(" ", words, 1, nameWords);
			Vector3? pixel = PixelOf(name, index);
			if (pixel == null) return "no visible object " + name + "\n";
			Press(pixel.Value, 0f);
			return string.Empty;
		case "hold":
			Press(words.Length > 3 ? new Vector3(Number(words[2]), Number(words[3]), 0f) : Input.mousePosition, Number(words[1]));
			return string.Empty;
		case "key":
			Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
			return string.Empty;
		case "type":
			Type(line.Trim().Substring(4).TrimStart());
			return string.Empty;
		case "show":
			return Show();
		}
		return "unknown command: " + words[0] + "\n";
	}
	
	private static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}
}
