using System.Globalization;

/// <summary>
/// Server stats of one of the player's published levels, filled by Database.GetLevelStats from
/// what load_level_info.php answers: "downloads\nrating\ntag1\ntag2" (rating with "." decimals,
/// tags -1 for none). Any other answer ("Level not found.") leaves the values as they were.
/// </summary>
public class UserLevelData
{
	private int downloads;
	private float rating;
	private int[] tags = new int[] { -1, -1 };
	private bool loaded;
	
	public int Downloads { get { return downloads; } }
	public float Rating { get { return rating; } }
	public int[] Tags { get { return tags; } }
	/// <summary>
	/// The server's answer has been read (UserLevelsMenu shows the stats then).
	/// </summary>
	public bool Loaded { get { return loaded; } }
	
	public void UpdateData(string data) {
		string[] lines = data.Split('\n');
		int _downloads, _tag1, _tag2;
		float _rating;
		if (lines.Length >= 4 && int.TryParse(lines[0], out _downloads) && float.TryParse(lines[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _rating)
			&& int.TryParse(lines[2], out _tag1) && int.TryParse(lines[3], out _tag2)) {
			downloads = _downloads;
			rating = _rating;
			tags[0] = _tag1;
			tags[1] = _tag2;
			loaded = true;
		}
	}
}
