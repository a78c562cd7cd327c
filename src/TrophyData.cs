using UnityEngine;

/// <summary>
/// Tap limits of the trophies, from Resources/Levels/trophies.txt: one line per level, in level
/// order, "gold silver". A level finished in at most gold taps gets gold (3), in at most silver
/// taps silver (2), else bronze (1).
/// </summary>
public static class TrophyData
{
	static int[,] limits = new int[0, 2];
	
	public static void InitTrophies()
	{
		TextAsset asset = (TextAsset)Resources.Load("Levels/trophies");
		string[] lines = asset != null ? asset.text.Replace("\r", string.Empty).Trim().Split('\n') : new string[0];
		
		limits = new int[lines.Length, 2];
		for(int i = 0; i < lines.Length; i++)
		{
			string[] values = lines[i].Split(new char[]{' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
			for(int j = 0; j < 2 && j < values.Length; j++)
			{
				limits[i, j] = int.Parse(values[j]);
			}
		}
	}
	
	/// <summary>
	/// Index 0 is the gold limit, 1 the silver one. Levels without limits have 0.
	/// </summary>
	public static int GetTrophyLimit(int level, int index)
	{
		if(level < 0 || level >= limits.GetLength(0))
		{
			return 0;
		}
		return limits[level, index];
	}
	
	/// <summary>
	/// 3 gold, 2 silver, 1 bronze. A level without limits always gives gold.
	/// </summary>
	public static int GetTrophy(int level, int clickCount)
	{
		if(level < 0 || level >= limits.GetLength(0))
		{
			return 3;
		}
		if(clickCount <= limits[level, 0])
		{
			return 3;
		}
		if(clickCount <= limits[level, 1])
		{
			return 2;
		}
		return 1;
	}
}
