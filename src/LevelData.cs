/*
 * LEVEL TEXT FORMAT (levels in Resources/Levels/levelN.txt, templates in Resources/Templates, the
 * server's level_data, the editor's saves):
 * Three blocks of ROWS (20) lines of COLUMNS (26) characters, one character per cell, row 0 at
 * the top and column 0 at the left (cell (r, c) is centred at (0.2c, -0.2r), see
 * LevelSystem.GetCellPosition). Empty lines and '\r' are skipped. Missing cells read as 0.
 * 1. Objects, LevelObjectsLayer. The value is Entity.EntityType + 1 and picks LevelPrefabs[value-1]:
 *    .  0 empty               S  6 spikes
 *    W  1 wall                X  7 breakable block
 *    T  2 triangle            P  8 splitter
 *    R  3 rotator             1  9 teleport 1 (pairs with the other 1)
 *    O  4 ring                2 10 teleport 2
 *    B  5 ball                3 11 teleport 3
 *                             U 12 button
 * 2. Rotations, LevelObjectsRotation: 0 NORTH, 1 EAST, 2 SOUTH, 3 WEST (Entity.Direction).
 *    A ball moves that way. A triangle or rotator pointing d turns a ball moving d+2 to d+1 and a
 *    ball moving d+3 to d, and sends balls moving d or d+1 back (NORTH: its slope faces
 *    north-east). A splitter pointing d splits a ball moving d+1 into one moving d and one moving
 *    d+2, and is a wall otherwise. Other objects ignore it.
 * 3. Floor, FloorObjectsLayer: 0 nothing, 1 UpDown starting up, 2 UpDown starting down (both
 *    toggled by taps), 3 linked UpDown starting up, 4 linked UpDown starting down (toggled by
 *    buttons). Not used on balls.
 * Level complete: every ring collected.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The level resources and the level being played or edited, as three ROWS x COLUMNS layers.
/// </summary>
public static class LevelData
{
	/// <summary>
	/// Object characters, indexed by layer value.
	/// </summary>
	public static readonly string OBJECT_CHARS = ".WTROBSXP123U";
	/// <summary>
	/// The lite version plays only this many levels.
	/// </summary>
	const int LITE_LEVELS = 2;
	const int NUM_TEMPLATES = 6;
	
	static readonly string[] PREFAB_NAMES = {"Wall", "Triangle", "Rotator", "Ring", "Ball", "Spikes", "BreakableBlock",
		"Splitter", "Teleport1", "Teleport2", "Teleport3", "Button"};
	/// <summary>
	/// [0]..[11] the objects in EntityType order, but [4] is the line (the ball has 14 to 16);
	/// [12] smudge, [13] particle, [14] [15] [16] the ball's normal, drawing and editor looks.
	/// </summary>
	static readonly string[] MATERIAL_NAMES = {"wall", "triangle", "rotator", "ring", "line", "spikes", "breakable",
		"splitter", "teleport1", "teleport2", "teleport3", "button", "smudge", "particle", "ball", "ball_drawing", "ball_editor"};
	
	static GameObject quadPrefab;
	static GameObject[] levelPrefabs;
	static Material[] materials;
	static TextAsset[] textAssets = new TextAsset[0];
	static TextAsset[] templateTextAssets;
	static Texture2D[] thumbnailTextures;
	static Texture2D tempThumb;
	static string[] levelNames = new string[0];
	
	static IntArray floorObjectsLayer = new IntArray(GlobalData.ROWS, GlobalData.COLUMNS);
	static IntArray levelObjectsLayer = new IntArray(GlobalData.ROWS, GlobalData.COLUMNS);
	static IntArray levelObjectsRotation = new IntArray(GlobalData.ROWS, GlobalData.COLUMNS);
	
	static ServerLevel currentServerLevel;
	static bool serverLevelPlayed;
	static int clickCount;
	static int currentLevel;
	static int currentTemplate = -1;
	
	public static GameObject QuadPrefab { get { return quadPrefab; } }
	/// <summary>
	/// In Entity.EntityType order; [4] is the ball.
	/// </summary>
	public static GameObject[] LevelPrefabs { get { return levelPrefabs; } }
	public static Material[] Materials { get { return materials; } }
	public static TextAsset[] TextAssets { get { return textAssets; } }
	public static TextAsset[] TemplateTextAssets { get { return templateTextAssets; } }
	public static Texture2D[] ThumbnailTextures { get { return thumbnailTextures; } }
	/// <summary>
	/// Thumbnail of the level just played, made by UpdateTempThumb.
	/// </summary>
	public static Texture2D TempThumb { get { return tempThumb; } }
	public static string[] LevelNames { get { return levelNames; } }
	
	public static IntArray FloorObjectsLayer { get { return floorObjectsLayer; } }
	public static IntArray LevelObjectsLayer { get { return levelObjectsLayer; } }
	public static IntArray LevelObjectsRotation { get { return levelObjectsRotation; } }
	
	/// <summary>
	/// The shared level being played, null for the game's own and the player's levels.
	/// </summary>
	public static ServerLevel CurrentServerLevel { get { return currentServerLevel; } set { currentServerLevel = value; } }
	public static bool ServerLevelPlayed { get { return serverLevelPlayed; } set { serverLevelPlayed = value; } }
	/// <summary>
	/// Taps in the current try.
	/// </summary>
	public static int ClickCount { get { return clickCount; } set { clickCount = value; } }
	/// <summary>
	/// Zero-based index into TextAssets, -1 for levels that are not the game's own.
	/// </summary>
	public static int CurrentLevel { get { return currentLevel; } set { currentLevel = value; } }
	/// <summary>
	/// Index into TemplateTextAssets chosen for a new editor level, -1 for none.
	/// </summary>
	public static int CurrentTemplate { get { return currentTemplate; } set { currentTemplate = value; } }
	
	public static void LoadResources()
	{
		quadPrefab = (GameObject)Resources.Load("Prefabs/GUI/Quad");
		
		levelPrefabs = new GameObject[PREFAB_NAMES.Length];
		for(int i = 0; i < PREFAB_NAMES.Length; i++)
		{
			levelPrefabs[i] = (GameObject)Resources.Load("Prefabs/Level/" + PREFAB_NAMES[i]);
		}
		
		materials = new Material[MATERIAL_NAMES.Length];
		for(int i = 0; i < MATERIAL_NAMES.Length; i++)
		{
			materials[i] = (Material)Resources.Load("Materials/Level/" + MATERIAL_NAMES[i]);
		}
		
		templateTextAssets = new TextAsset[NUM_TEMPLATES];
		for(int i = 0; i < NUM_TEMPLATES; i++)
		{
			templateTextAssets[i] = (TextAsset)Resources.Load("Templates/template" + (i + 1));
		}
	}
	
	/// <summary>
	/// Loads Levels/level1, level2, ... up to the first missing one (the lite version stops at
	/// LITE_LEVELS), and their names from Levels/names, one a line.
	/// </summary>
	public static void LoadTextAssets()
	{
		List<TextAsset> assets = new List<TextAsset>();
		TextAsset asset;
		while((asset = (TextAsset)Resources.Load("Levels/level" + (assets.Count + 1))) != null)
		{
			if(GlobalData.isLiteVersion && assets.Count >= LITE_LEVELS)
			{
				break;
			}
			assets.Add(asset);
		}
		textAssets = assets.ToArray();
		
		asset = (TextAsset)Resources.Load("Levels/names");
		levelNames = new string[textAssets.Length];
		string[] names = asset != null ? asset.text.Replace("\r", string.Empty).Split('\n') : new string[0];
		for(int i = 0; i < levelNames.Length; i++)
		{
			levelNames[i] = i < names.Length && names[i] != string.Empty ? names[i] : "Level " + (i + 1);
		}
	}
	
	/// <summary>
	/// After the full version is bought.
	/// </summary>
	public static void UpdateTextAssets()
	{
		LoadTextAssets();
	}
	
	public static void LoadThumbnails()
	{
		DeleteThumbnails();
		thumbnailTextures = new Texture2D[textAssets.Length];
		for(int i = 0; i < textAssets.Length; i++)
		{
			thumbnailTextures[i] = GameManager.Instance.ThumbnailSystem.GetThumbnail(textAssets[i].text, false, false);
		}
	}
	
	public static void DeleteThumbnails()
	{
		if(thumbnailTextures != null)
		{
			for(int i = 0; i < thumbnailTextures.Length; i++)
			{
				if(thumbnailTextures[i] != null)
				{
					Object.Destroy(thumbnailTextures[i]);
				}
			}
			thumbnailTextures = null;
		}
	}
	
	/// <summary>
	/// Draws TempThumb from the current layers.
	/// </summary>
	public static void UpdateTempThumb()
	{
		if(tempThumb != null)
		{
			Object.Destroy(tempThumb);
		}
		tempThumb = GameManager.Instance.ThumbnailSystem.GetThumbnail(ConvertLevelToTextAsset(floorObjectsLayer, levelObjectsLayer, levelObjectsRotation), false, false);
	}
	
	public static void ConvertTextAssetToLevel(TextAsset asset)
	{
		ConvertStringToLevel(asset.text);
	}
	
	/// <summary>
	/// Makes the level text the current level: fresh layers, ready for LevelSystem.BuildLevel.
	/// </summary>
	public static void ConvertStringToLevel(string data)
	{
		floorObjectsLayer = new IntArray(GlobalData.ROWS, GlobalData.COLUMNS);
		levelObjectsLayer = new IntArray(GlobalData.ROWS, GlobalData.COLUMNS);
		levelObjectsRotation = new IntArray(GlobalData.ROWS, GlobalData.COLUMNS);
		ConvertStringToLayers(data, floorObjectsLayer, levelObjectsLayer, levelObjectsRotation);
	}
	
	/// <summary>
	/// Reads level text into the given layers. Unknown characters read as 0.
	/// </summary>
	public static void ConvertStringToLayers(string data, IntArray floor, IntArray objects, IntArray rotation)
	{
		List<string> lines = new List<string>();
		foreach(string line in (data ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
		{
			if(line.Trim() != string.Empty)
			{
				lines.Add(line.Trim());
			}
		}
		
		for(int layer = 0; layer < 3; layer++)
		{
			for(int row = 0; row < GlobalData.ROWS; row++)
			{
				int lineIndex = layer * GlobalData.ROWS + row;
				if(lineIndex >= lines.Count)
				{
					return;
				}
				string line = lines[lineIndex];
				for(int column = 0; column < GlobalData.COLUMNS && column < line.Length; column++)
				{
					switch(layer)
					{
					case 0:
						objects.SetIndex(row, column, Mathf.Max(0, OBJECT_CHARS.IndexOf(line[column])));
						break;
					case 1:
						rotation.SetIndex(row, column, DigitValue(line[column], 3));
						break;
					case 2:
						floor.SetIndex(row, column, DigitValue(line[column], 4));
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The level text of the given layers.
	/// </summary>
	public static string ConvertLevelToTextAsset(IntArray floor, IntArray objects, IntArray rotation)
	{
		StringBuilder text = new StringBuilder();
		IntArray[] layers = {objects, rotation, floor};
		for(int layer = 0; layer < 3; layer++)
		{
			if(layer > 0)
			{
				text.Append('\n');
			}
			for(int row = 0; row < GlobalData.ROWS; row++)
			{
				for(int column = 0; column < GlobalData.COLUMNS; column++)
				{
					int value = layers[layer].GetIndex(row, column);
					text.Append(layer == 0 ? OBJECT_CHARS[value] : (char)('0' + value));
				}
				text.Append('\n');
			}
		}
		return text.ToString();
	}
	
	static int DigitValue(char c, int max)
	{
		if(c >= '0' && c <= '0' + max)
		{
			return c - '0';
		}
		return 0;
	}
}
