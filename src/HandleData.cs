/*
 * Keeps the player's progress, stats and settings in static fields and saves them to PlayerPrefs
 * as one string of "Key|value" lines, under a key chosen by GlobalData.isLiteVersion. Init must
 * run first: it sizes the per-level medal array to LevelData.TextAssets.Length, applies lite
 * credits, loads the save through SetData and tops up unlocked levels. Most setters only store
 * their value, while SetLevelPlayed, UserName and the music and sound toggles also save at once.
 * Parsing and saving share the static scratch fields and loop counters below.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public static class HandleData
{
	static DirectoryInfo dir = null;
	static int levelsUnlocked = 1;
	/// <summary>
	/// Best medal per level, indexed like LevelData.TextAssets, with 0 meaning unplayed; it stays
	/// null until Init, so the counting members need Init first.
	/// </summary>
	static int[] levelsPlayed = null;
	static List<string> openIDs = new List<string>();
	
	/// <summary>
	/// Holds System.DateTime.Today.ToShortDateString() from the last daily free credit, compared as
	/// text in UpdateSharedCredits.
	/// </summary>
	static string lastFreeCredit;
	
	static int sharedLevelsPlayed = 0;
	static int levelsPlayedCount = 0;
	static string userName = string.Empty;
	static int score = 0;
	static int previousScore = 0;
	static int deletedDownloads = 0;
	static int currentDownloads = 0;
	static int totalDownloads = 0;
	static bool music = true;
	static bool sound = true;
	static int totalTaps = 0;
	static int levelsPublished = 0;
	static int sharedCredits = GlobalData.SHARED_CREDITS;
	static bool sharedUnlocked = false;
	static bool freeSocialLevels = false;
	
	/// <summary>
	/// Scratch state shared by GetData, SetData, SetUserName, ConvertData and the list and array
	/// converters; each overwrites it on entry.
	/// </summary>
	static string tempData = string.Empty;
	static string[] tempRows = null;
	static string[] tempColumns = null;
	static string[] tempItems = null;
	static string tempString = string.Empty;
	
	static int rowIter = 0;
	static int indexIter = 0;
	
	static WWWForm form;
	
	public static int LevelsUnlocked
	{
		get{return levelsUnlocked;}
		set{levelsUnlocked = value;}
	}
	
	public static int[] LevelsPlayed
	{
		get{return levelsPlayed;}
	}
	
	public static List<string> OpenIDs
	{
		get{return openIDs;}
	}
	
	public static int SharedLevelsPlayed
	{
		set{sharedLevelsPlayed = value;}
		get{return sharedLevelsPlayed;}
	}
	
	public static int SinglePlayerLevelsPlayed
	{
		get
		{
			int playedCount = 0;
			
			// Counts levels with a medal above 0, so { 3, 0, 5 } gives 2.
			for( indexIter = 0; indexIter < levelsPlayed.Length; indexIter ++ )
			{
				if( levelsPlayed[indexIter] > 0 )
				{
					playedCount ++;
				}
			}
			return playedCount;
		}
	}
	
	public static int LevelsPlayedCount
	{
		get
		{
			// The getter rebuilds the value from the medal array plus sharedLevelsPlayed each
			// time, so increments to the field elsewhere do not change what it returns. Only the
			// setter triggers achievement checks.
			levelsPlayedCount = 0;
			levelsPlayedCount += SinglePlayerLevelsPlayed;
			levelsPlayedCount += sharedLevelsPlayed;
			return levelsPlayedCount;
		}
		set
		{
			levelsPlayedCount = value;
			Achievements.CheckAchievements();
		}
	}
	
	public static string UserName
	{
		set
		{ 
			userName = value;
			// Every name change is written to storage at once.
			SaveGame();
		}
		get{return userName;}
	}
	
	public static int Score
	{
		// Adds the stored totalDownloads field to medal points, so score 40 and totalDownloads 12
		// give 52; this is the field, not the TotalDownloads getter's sum.
		get{return score+totalDownloads;}
	}
	
	public static int PreviousScore
	{
		set{previousScore = value;}
		get{return previousScore;}
	}
	
	public static int DeletedDownloads
	{
		set{deletedDownloads = value;}
		get{return deletedDownloads;}
	}
	
	public static int CurrentDownloads
	{
		get{ return currentDownloads;}
		set{ currentDownloads = value;}
	}
	
	public static int TotalDownloads
	{
		set{totalDownloads = value;}
		// The setter writes totalDownloads, which Score and the save use, while the getter returns
		// currentDownloads + deletedDownloads.
		get{return currentDownloads+deletedDownloads;}
	}
	
	public static int TotalTaps
	{
		set{totalTaps = value;}
		get{return totalTaps;}
	}
	
	public static int LevelsPublished
	{
		set{levelsPublished = value;}
		get{return levelsPublished;}
	}

	
	public static int SharedCredits
	{
		set{sharedCredits = value;}
		get{return sharedCredits;}
	}
	
	public static bool SharedUnlocked
	{
		set{sharedUnlocked = value;}
		get{return sharedUnlocked;}
	}
	
	public static bool FreeSocialLevels
	{
		set{freeSocialLevels = value;}
		get{return freeSocialLevels;}
	}
	
	/// <summary>
	/// Order matters: the array must exist before LoadGame because the parser fills it in place,
	/// and lite credits are set before loading so that a saved SharedCredits value overrides them.
	/// </summary>
	public static void Init()
	{
		InitDirectory();
		InitArrays();
		if( GlobalData.isLiteVersion)
		{
			sharedCredits = GlobalData.SHARED_CREDITS_LITE;
		}
		LoadGame();
		UpdateAvailableLevels();
	}
	
	static void UpdateAvailableLevels()
	{
		// Applies only while more than 10 and fewer than all levels are unlocked, and keeps at
		// least three unlocked levels unplayed; 20 unlocked with 19 played adds 2 for 22, capped
		// at the level count.
		if( levelsUnlocked > 10 && levelsUnlocked < LevelData.TextAssets.Length)
		{
			if( (levelsUnlocked-SinglePlayerLevelsPlayed) <3 )
			{
				levelsUnlocked += (3-(levelsUnlocked-SinglePlayerLevelsPlayed));
			}
			if( levelsUnlocked > LevelData.TextAssets.Length)
			{
				levelsUnlocked = LevelData.TextAssets.Length;
			}
		}
	}
	
	
	static void InitDirectory()
	{
		dir = new DirectoryInfo(Application.persistentDataPath);
	}
	
	public static void AddDirectory( string subDir )
	{
		dir.CreateSubdirectory(subDir);
	}
	
	
	
	static void InitArrays()
	{
		levelsPlayed = new int[LevelData.TextAssets.Length];
	}
	
	public static void UpdateArrays(int oldCount)
	{
		// Copies the existing medals into an array sized to the current level count, then recounts
		// played levels to adjust the unlock count.
		int[] tempArray = new int[LevelData.TextAssets.Length];
		for( int j = 0; j < levelsPlayed.Length; j ++ )
		{
			tempArray[j] = levelsPlayed[j];
		}
		levelsPlayed = tempArray;
		
		
		int levels = 0;
		
		for( int j = 0; j < levelsPlayed.Length; j ++ )
		{
			if( levelsPlayed[j] > 0 )
			{
				levels++;
			}
		}
		
		if( LevelsUnlocked > 10 )
		{
			// For example, oldCount 20 with 18 played gives 20 + (3 - 2) = 21,
			// at most the new level count.
			LevelsUnlocked = oldCount + (3-(oldCount-levels));
			if( LevelsUnlocked > LevelData.TextAssets.Length)
			{
				LevelsUnlocked = LevelData.TextAssets.Length;
			}
		}
		else
		{
			// While 10 or fewer levels are unlocked, one more is unlocked only when every level of
			// the old count has been played.
			if((oldCount-levels) == 0)
			{
				LevelsUnlocked++;
			}
		}
	}
	
	
	public static void ToggleMusic()
	{
		// Copies the flag the caller has already changed in GlobalData, then saves.
		music = GlobalData.MusicEnabled;
		SaveGame();
	}
	
	public static void ToggleSound()
	{
		sound = GlobalData.SoundEnabled;
		SaveGame();
	}
	
	public static void SetLevelPlayed(int index, int medal)
	{
		// A first play unlocks one more level, counts it, stores the medal and adds it to score;
		// reaching 11 unlocked jumps to 13, so that single play moves the count from 10 to 13.
		if( levelsPlayed[index] == 0 )
		{
			levelsUnlocked ++;
			if( levelsPlayedCount == -1 )
			{
				levelsPlayedCount = 0;
			}
			levelsPlayedCount ++;
			
			if( levelsUnlocked == 11 )
			{
				levelsUnlocked += 2;
			}
			if( levelsUnlocked > LevelData.TextAssets.Length)
			{
				levelsUnlocked = LevelData.TextAssets.Length;
			}
			
			levelsPlayed[index] = medal;
			score += medal;
		}
		else if( medal > levelsPlayed[index])
		{
			// A replay keeps only a better medal and adds the difference, so 2 then 4 adds 2; an
			// equal or lower medal changes nothing but still saves.
			score += (medal-levelsPlayed[index]);
			levelsPlayed[index] = medal;
		}
		
		SaveGame();
	}
	
	public static void AddScore( int points )
	{
		score += points;
	}
	
	public static void AddID( string levelID )
	{
		
		// Duplicates are allowed, and RemoveID drops only the first matching entry per call.
		openIDs.Add( levelID );
		
	}
	
	public static void RemoveID( string levelID )
	{
		
		if( openIDs.Contains( levelID ) )
		{
			openIDs.Remove( levelID );
			
		}
	}
	
	public static string GetLevelID()
	{
		if( openIDs.Count > 0 )
		{
			// Returns the earliest added ID still open, or an empty string when none are open.
			return openIDs[0];
		}
		else
		{
			return string.Empty;
		}
	}
	
	public static void UpdateSharedStats()
	{
		form = new WWWForm();
		
		// The user name is sent as field user_id through Database.Instance.GetSharedStats.
		form.AddField("user_id", userName);
		Database.Instance.GetSharedStats( form );
	}
	
	static string GetData()
	{
		// Builds one "Key|value" per line with no trailing newline. Arrays are comma-joined, as in
		// "LevelsPlayed|3,0,5", and booleans are written as True or False, which StringToBool
		// reads back case-insensitively.
		tempData = string.Empty;
		tempString = string.Empty;
		
		//Level Data
		tempData += "LevelsUnlocked|" + levelsUnlocked + "\n";
		for( rowIter = 0; rowIter < levelsPlayed.Length; rowIter++ )
		{
			tempString += levelsPlayed[rowIter];
			if( rowIter < levelsPlayed.Length-1 )
			{
				tempString += ",";
			}
		}
		tempData += "LevelsPlayed|" + tempString + "\n";
		
		tempString = string.Empty;
		
		for( rowIter = 0; rowIter < openIDs.Count; rowIter++ )
		{
			tempString += openIDs[rowIter];
			if( rowIter < openIDs.Count-1 )
			{
				tempString += ",";
			}
		}
		tempData += "OpenIDs|" + tempString + "\n";
		
		//User Data
		tempData += "UserName|" + userName + "\n";
		tempData += "Score|" + score + "\n";
		tempData += "Music|" + music + "\n";
		tempData += "Sound|" + sound + "\n";
		tempData += "TotalDownloads|" + totalDownloads + "\n";
		tempData += "DeletedDownloads|" + deletedDownloads + "\n";
		tempData += "TotalTaps|" + totalTaps + "\n";
		tempData += "LevelsPublished|" + levelsPublished + "\n";
		tempData += "EditorUnlocked|" + LevelEditor.EditorUnlocked + "\n";
		tempData += "AdsEnabled|" + GlobalData.AdsEnabled + "\n";
		
		tempData += "SharedCredits|" + sharedCredits + "\n";
		tempData += "SharedUnlocked|" + sharedUnlocked + "\n";
		
		tempData += "SharedLevelsPlayed|" + sharedLevelsPlayed + "\n";
		
		tempData += "LastFreeCredit|" + lastFreeCredit + "\n";
		tempData += "FreeSocialLevels|" + freeSocialLevels;
		
		return tempData;
	}
	
	
	
	static void SetUserName(string rawData)
	{
		tempData = rawData;
		
		// Only the UserName line is taken from this save string; every other key is ignored.
		tempRows = tempData.Split('\n');
		for( rowIter = 0; rowIter < tempRows.Length; rowIter ++ )
		{
			tempColumns = tempRows[rowIter].Split('|');
			
			switch(tempColumns[0])
			{
			case "UserName":
				userName = tempColumns[1];
				break;
			}
		}
	}
	
	static string SetData(string rawData)
	{
		tempData = rawData;
		
		tempRows = tempData.Split('\n');
		for( rowIter = 0; rowIter < tempRows.Length; rowIter ++ )
		{
			tempColumns = tempRows[rowIter].Split('|');
			
			// A row without '|' marks the older positional format; ConvertData then rereads all
			// rows by position and the loop stops.
			if( tempColumns.Length <= 1 )
			{
				ConvertData();
				Debug.Log("ConvertData");
				break;
			}
			
			switch(tempColumns[0])
			{
			case "LevelsUnlocked":
				levelsUnlocked = StringToInt(levelsUnlocked, tempColumns[1]);
				break;
			case "LevelsPlayed":
				StringToIntArray(levelsPlayed, tempColumns[1]);
				break;
			case "OpenIDs":
				// Appends to openIDs without clearing it first.
				StringToStringList(openIDs, tempColumns[1]);
				break;
			case "SharedLevelsPlayed":
				sharedLevelsPlayed = StringToInt(sharedLevelsPlayed, tempColumns[1]);
				break;
			case "UserName":
				userName = tempColumns[1];
				break;
			case "Score":
				score = StringToInt(score, tempColumns[1]);
				break;
			case "Music":
				GlobalData.MusicEnabled = music = StringToBool(music, tempColumns[1]);
				break;
			case "Sound":
				GlobalData.SoundEnabled = sound = StringToBool(sound, tempColumns[1]);
				break;
			case "TotalDownloads":
				totalDownloads = StringToInt(totalDownloads, tempColumns[1]);
				break;
			case "DeletedDownloads":
				deletedDownloads = StringToInt(deletedDownloads, tempColumns[1]);
				// currentDownloads is derived here, so the TotalDownloads line must come before
				// DeletedDownloads, as GetData writes them.
				currentDownloads = totalDownloads - deletedDownloads;
				break;
			case "TotalTaps":
				totalTaps = StringToInt(totalTaps, tempColumns[1]);
				break;
			case "LevelsPublished":
				levelsPublished = StringToInt(levelsPublished, tempColumns[1]);
				break;
			case "EditorUnlocked":
				LevelEditor.EditorUnlocked = StringToBool(LevelEditor.EditorUnlocked, tempColumns[1]);
				break;
			case "AdsEnabled":
				GlobalData.AdsEnabled = StringToBool(GlobalData.AdsEnabled, tempColumns[1]);
				break;
			case "SharedCredits":
				sharedCredits = StringToInt(sharedCredits, tempColumns[1]);
				break;
			case "SharedUnlocked":
				sharedUnlocked = StringToBool(sharedUnlocked, tempColumns[1]);
				break;
			case "LastFreeCredit":
				lastFreeCredit = tempColumns[1];
				break;
			case "FreeSocialLevels":
				freeSocialLevels = StringToBool(freeSocialLevels, tempColumns[1]);
				break;
				
			}
		}
		
		
		// After loading, PreviousScore equals Score, including totalDownloads.
		previousScore = Score;
		// Returns the loaded name so LoadGame can tell whether the full save held one.
		return userName;
	}
	
	public static void UpdateSharedCredits()
	{
		// Grants one credit at most once per calendar day, and only when credits are at 0.
		if( System.DateTime.Today.ToShortDateString() != lastFreeCredit && sharedCredits == 0)
		{
			sharedCredits = 1;
			lastFreeCredit = System.DateTime.Today.ToShortDateString();
		}
	}
	
	static void ConvertData()
	{
		// Older saves hold bare values by row: 0 unlocked count, 1 medals, 2 name, 3 score, 4
		// music, 5 sound, 6 downloads, 7 taps, 8 published. Missing rows keep their current
		// values, and the result is saved again in the key format.
		if( tempRows.Length > 0)
		{
			levelsUnlocked = StringToInt(levelsUnlocked, tempRows[0]);
		}
		if( tempRows.Length > 1)
		{
			StringToIntArray(levelsPlayed, tempRows[1]);
		}
		if( tempRows.Length > 2)
		{
			userName = tempRows[2];
		}
		if( tempRows.Length > 3)
		{
			score = StringToInt(score, tempRows[3]);
		}
		if( tempRows.Length > 4)
		{
			GlobalData.MusicEnabled = music = StringToBool(music, tempRows[4]);
		}
		if( tempRows.Length > 5)
		{
			GlobalData.SoundEnabled = sound = StringToBool(sound, tempRows[5]);
		}
		if( tempRows.Length > 6)
		{
			totalDownloads = StringToInt(totalDownloads, tempRows[6]);
		}
		if( tempRows.Length > 7)
		{
			totalTaps = StringToInt(totalTaps, tempRows[7]);
		}
		if( tempRows.Length > 8)
		{
			levelsPublished = StringToInt(levelsPublished, tempRows[8]);
		}
		
		previousScore = Score;
		
		SaveGame();
	}
	
	//	DATA CONVERSION
	
	public static int StringToInt(int original, string data)
	{
		if( data != string.Empty)
		{
			// Parses as float and then truncates, so "3.7" gives 3; an empty string keeps the
			// original value.
			return (int)(float.Parse(data));
		}
		else
		{
			return original;
		}
	}
	
	public static bool StringToBool(bool original, string data)
	{
		if( data != string.Empty)
		{
			// Any text other than "true", in any case, gives false; only an empty string keeps the
			// original.
			if( data.ToUpper() == "TRUE")
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		return original;
	}
	
	public static void StringToStringList(List<string> original, string data)
	{
		if( data != string.Empty)
		{
			tempItems = data.Split(',');
			for( indexIter = 0; indexIter < tempItems.Length; indexIter++)
			{
				original.Add( tempItems[indexIter] );
			}
		}
	}
	
	public static void StringToIntArray( int[] original, string data)
	{
		if( data != string.Empty)
		{
			tempItems = data.Split(',');
			for( indexIter = 0; indexIter < tempItems.Length; indexIter++)
			{
				// Values beyond the array length are ignored and missing ones leave the old
				// entries, so a save from a different level count still loads.
				if( original.Length > indexIter)
				{
					original[indexIter] = (int)(float.Parse(tempItems[indexIter]));
				}
			}
		}
	}
	
	public static float StringToFloat( float original, string data)
	{
		if( data != string.Empty)
		{
			return float.Parse(data);
		}
		else
		{
			return original;
		}
	}
	
	//	DATA HANDLING
	
	public static bool HasKey( string key )
	{
		return PlayerPrefs.HasKey(key);
	}
	
	public static string GetString( string key )
	{
		return PlayerPrefs.GetString(key);
	}
	
	public static void SetString( string key, string value )
	{
		PlayerPrefs.SetString( key, value );
	}
	
	public static void Synchronize()
	{
		PlayerPrefs.Save();
	}
	
	public static void LoadGame()
	{
		// The lite version reads only its own key. The full version reads its own save and, when
		// that save holds no name or does not exist, takes just the user name from the lite save.
		if( GlobalData.isLiteVersion)
		{
			if( HasKey("SaveDataLite") )
			{
				SetData( GetString("SaveDataLite") );
			}
		}
		else
		{
			if( HasKey("SaveData") )
			{
				string name = SetData( GetString("SaveData") );
				
				if( name == string.Empty )
				{
					if( HasKey("SaveDataLite") )
					{
						SetUserName( GetString("SaveDataLite") );
					}
				}
				
				
			}
			else if( HasKey("SaveDataLite") )
			{
				SetUserName( GetString("SaveDataLite") );
			}
		}
		
		// Shared levels end up unlocked on every load, whatever the save held.
		sharedUnlocked = true;
	}
	
	
	public static void SaveGame()
	{
		// Writes the whole state under the version's key, then flushes PlayerPrefs through
		// Synchronize.
		if( GlobalData.isLiteVersion)
		{
			SetString( "SaveDataLite", GetData() );
		}
		else
		{
			SetString( "SaveData", GetData() );
		}
		Synchronize();
	}
}
