using UnityEngine;
using System.Globalization;

/// <summary>
/// A shared level as request_level.php answers it, one field a line:
/// level code, level name, user name, rating (average stars, "." decimals), downloads, tag1, tag2,
/// and then the level text to the end (LevelData.ConvertStringToLevel reads it). Tags are indices
/// into GUIItem.TagNames, -1 for none. A missing or broken field keeps its default (empty, 0 or -1),
/// so "Level not found." gives a level without data or thumbnail.
/// </summary>
public class ServerLevel
{
	private string levelID = string.Empty;
	private string levelName = string.Empty;
	private string userID = string.Empty;
	private float rating;
	private int downloads;
	private int[] tags = new int[] { -1, -1 };
	private string levelData = string.Empty;
	private Texture2D thumb;
	private bool levelRated;
	
	public string LevelID { get { return levelID; } }
	public string LevelName { get { return levelName; } }
	public string UserID { get { return userID; } }
	public float Rating { get { return rating; } }
	public int Downloads { get { return downloads; } }
	public int[] Tags { get { return tags; } }
	public string LevelData { get { return levelData; } }
	public Texture2D Thumb { get { return thumb; } }
	
	/// <summary>
	/// Set by Database.GetRatedLevel when the level starts: the player rated it before, so the
	/// rating popup is skipped at its end.
	/// </summary>
	public bool LevelRated {
		get { return levelRated; }
		set { levelRated = value; }
	}
	
	public ServerLevel(string data) {
		string[] lines = data.Split(new char[] { '\n' }, 8);
		if (lines.Length < 8) {
			return;
		}
		
		levelID = lines[0];
		levelName = lines[1];
		userID = lines[2];
		float.TryParse(lines[3], NumberStyles.Float, CultureInfo.InvariantCulture, out rating);
		int.TryParse(lines[4], out downloads);
		if (!int.TryParse(lines[5], out tags[0])) {
			tags[0] = -1;
		}
		if (!int.TryParse(lines[6], out tags[1])) {
			tags[1] = -1;
		}
		levelData = lines[7];
		
		thumb = GameManager.Instance.ThumbnailSystem.GetThumbnail(levelData, false, false);
	}
}
