using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the player's levels in save slots under persistentDataPath: the level text of LevelData's
/// three layers in Levels/level{index}.txt, and its info in LevelInfo/level{index}.txt, the level
/// name on the first line and, while the level is published, its 4-character code on the second.
/// A slot is in use while its level file exists. Both folders are made by MenuManager.Start
/// (HandleData.AddDirectory).
/// </summary>
public static class SaveLevel
{
	private static string LevelPath(int saveIndex)
	{
		return Path.Combine(Application.persistentDataPath, "Levels", "level" + saveIndex + ".txt");
	}
	
	private static string InfoPath(int saveIndex)
	{
		return Path.Combine(Application.persistentDataPath, "LevelInfo", "level" + saveIndex + ".txt");
	}
	
	/// <summary>
	/// The save indices in use, in order.
	/// </summary>
	public static List<int> SavedLevels()
	{
		List<int> saveIndices = new List<int>();
		foreach (string file in Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Levels"), "level*.txt"))
		{
			int saveIndex;
			if (int.TryParse(Path.GetFileNameWithoutExtension(file).Substring("level".Length), out saveIndex))
			{
				saveIndices.Add(saveIndex);
			}
		}
		saveIndices.Sort();
		return saveIndices;
	}
	
	public static string LoadLevelFromFolder(int saveIndex)
	{
		return File.ReadAllText(LevelPath(saveIndex));
	}
	
	public static void SaveLevelToFolder(int saveIndex)
	{
		File.WriteAllText(LevelPath(saveIndex), LevelData.ConvertLevelToTextAsset(LevelData.FloorObjectsLayer, LevelData.LevelObjectsLayer, LevelData.LevelObjectsRotation));
	}
	
	/// <summary>
	/// Keeps the code of a published level: its info says it is on the server until it is removed
	/// from there (UserLevelsMenu.UnPublishLevel).
	/// </summary>
	public static void SaveLevelInfoToFolder(int saveIndex, string levelName)
	{
		SavePublishedLevelInfoToFolder(saveIndex, levelName, LoadLevelInfo(saveIndex)[1]);
	}
	
	/// <summary>
	/// An empty code saves the level as not published.
	/// </summary>
	public static void SavePublishedLevelInfoToFolder(int saveIndex, string levelName, string code)
	{
		File.WriteAllText(InfoPath(saveIndex), levelName + (code != string.Empty ? "\n" + code : string.Empty));
	}
	
	/// <summary>
	/// Name and code of a slot; each is empty when not saved.
	/// </summary>
	public static string[] LoadLevelInfo(int saveIndex)
	{
		string[] info = { string.Empty, string.Empty };
		if (File.Exists(InfoPath(saveIndex)))
		{
			string[] lines = File.ReadAllText(InfoPath(saveIndex)).Replace("\r", string.Empty).Split('\n');
			for (int i = 0; i < info.Length && i < lines.Length; i++)
			{
				info[i] = lines[i];
			}
		}
		return info;
	}
	
	public static void RemoveLevelFromFolder(int saveIndex)
	{
		File.Delete(LevelPath(saveIndex));
		File.Delete(InfoPath(saveIndex));
	}
}
