/*
 * Sends form POSTs to server scripts for publishing, deleting, downloading, rating and listing
 * levels, and handles each reply in a coroutine. Each reply coroutine waits for its request, logs
 * any error, and then opens popups, changes level data or switches menus. Each public request
 * method rebuilds the shared form field, starts a WWW request to baseURL plus a script name, and
 * passes it to its matching coroutine. Listing runs in steps: a Load*Levels call fetches
 * newline-separated IDs, PreloadLevels clears a ten-slot ServerLevel array and requests each ID,
 * and PreloadLevelSuccess refreshes SharedLevelsMenu once every started reply is counted. Instance
 * stays null until Awake runs, and userID stays empty until SetUsername or the UserID setter fills
 * it.
 */
using System;
using System.Collections;
using UnityEngine;

public class Database : MonoBehaviour {
	
	#region Variables
		
	/// <summary>
	/// Holds only the most recent request; each coroutine gets its own reference, so overwriting
	/// this field does not affect requests already running.
	/// </summary>
	WWW www;
	/// <summary>
	/// Rebuilt by every request method, so it only ever holds the form of the latest call.
	/// </summary>
	WWWForm form;
	WWWForm statsForm;
	
	/// <summary>
	/// Set in Awake, so if several instances exist, the last one to wake is the one returned.
	/// </summary>
	static Database instance = null;
	
	public static Database Instance {
		get {
			return instance;
		}
	}
	
	public string UserID {
		get {
			return userID;
		}
		set {
			userID = value;
		}
	}
	
	/// <summary>
	/// A field rather than a local, reused as the loop counter by each loop in PreloadLevels.
	/// </summary>
	int levelIter;
	/// <summary>
	/// Replaced by each PreloadLevels call; PreloadLevelSuccess compares its reference to detect
	/// that a newer list has started.
	/// </summary>
	string[] levelIDs;
	/// <summary>
	/// Counts finished preload replies, successful or failed, for the current levelIDs list.
	/// </summary>
	int levelsLoaded;
	
	/// <summary>
	/// Server total plus HandleData.DeletedDownloads, so downloads of removed levels still count.
	/// </summary>
	int totalDownloads; //save total downloads
	
	string userID = string.Empty;
	string levelData = string.Empty;
	
	// php locations
	string baseURL = GlobalData.ServerURL ?? "http://203.0.113.10/php/";
	/// <summary>
	/// Script names are appended to baseURL when each request is built.
	/// </summary>
	string totalDownloadsURL = "shared_stats.php";
	string ratedLevelURL = "rated_level.php";
	string saveLevelURL = "save_level.php";
	string deleteLevelURL = "delete_level.php";
	string downloadURL = "download_level.php";
	string rateURL = "rate_level.php";
	string loadLevelURL = "load_level.php";
	string preloadLevelURL = "request_level.php";
	string loadLevelInfoURL = "load_level_info.php";
	string downloadNewestURL = "load_newest_levels.php";
	string downloadPopularURL = "load_popular_levels.php";
	string downloadBestRatedURL = "load_best_rated_levels.php";
	string downloadCodeURL = "load_code_levels.php";
	string downloadUserIDURL = "load_user_id_levels.php";
	
	#endregion
	#region works
	
	void Awake() {
		instance = this;
	}
	
	// get player id
	public void SetUsername() {
		// An empty UserName leaves the previous userID unchanged.
		if (HandleData.UserName != string.Empty) {
			userID = HandleData.UserName;
		}
	}
	
	#endregion
	
	#region publish
	
	// publish level
	public void PublishLevel(string levelName) {
		// convert level to text
		levelData = LevelData.ConvertLevelToTextAsset(LevelData.FloorObjectsLayer, LevelData.LevelObjectsLayer, LevelData.LevelObjectsRotation); 
		
		form = new WWWForm();
		form.AddField("user_id", userID);
		form.AddField("level_data", levelData);
		form.AddField("level_name", levelName);
		form.AddField("level_id", HandleData.GetLevelID());
		
		// Posts the converted level text together with the stored userID and the current level ID.
		www = new WWW(baseURL + saveLevelURL, form);
		
		StartCoroutine(PublishSuccess(www));
	}
	
	IEnumerator PublishSuccess(WWW _www) {
		yield return _www;
		
		if (_www.error == null) {
			// Only a reply of exactly four characters counts as success and is shown as the level
			// code, e.g. "AB12"; an empty reply or any other length shows PUBLISH_FAILED.
			if (_www.text.Length != 4) {
				MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<ErrorPopup>();
				((ErrorPopup) MenuManager.Instance.CurrentPopup).SetError(ErrorPopup.Error.PUBLISH_FAILED);
				MenuManager.Instance.CurrentPopup.Enable();
			}
			else {
				MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<PublishPopup>();
				((PublishPopup) MenuManager.Instance.CurrentPopup).Code = _www.text;
				MenuManager.Instance.CurrentPopup.Enable();
				// The published level's ID is removed and the game saved only when OpenIDs has
				// entries.
				if (HandleData.OpenIDs.Count > 0) {
					HandleData.RemoveID(HandleData.GetLevelID());
					HandleData.SaveGame();
				}
			}
		}
		else {
			Debug.LogError(_www.error);
			
			MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<ErrorPopup>();
			((ErrorPopup) MenuManager.Instance.CurrentPopup).SetError(ErrorPopup.Error.PUBLISH_FAILED);
			MenuManager.Instance.CurrentPopup.Enable();
		}
	}
	
	#endregion
	#region delete
	
	// delete level
	public void DeleteLevel(string levelID) {
		form = new WWWForm();
		form.AddField("user_id", userID);
		form.AddField("level_id", levelID);
		
		www = new WWW(baseURL + deleteLevelURL, form);
		
		StartCoroutine(DeleteSuccess(www));
	}
	
	IEnumerator DeleteSuccess(WWW _www) {
		yield return _www;
		
		if (_www.error == null) {
			float _deletedDownloads = 0;
			// The reply must parse as a number, taken as the removed level's download count; any
			// other text shows DELETE_FAILED.
			if (float.TryParse(_www.text, out _deletedDownloads)) {
				MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<MessagePopup>();
				MenuManager.Instance.CurrentPopup.Enable();
				MenuManager.Instance.gameObject.GetComponent<MessagePopup>().InitRemoveSuccessful();
				
				// Rounded first, so "3.6" adds 4; a reply of -1 adds nothing but is still passed
				// to UnPublishLevel.
				if (Mathf.RoundToInt(float.Parse(_www.text)) != -1) {
					HandleData.DeletedDownloads += Mathf.RoundToInt(float.Parse(_www.text));
				}
				
				MenuManager.Instance.GetComponent<UserLevelsMenu>().UnPublishLevel(Mathf.RoundToInt(float.Parse(_www.text)));
			}
			else {
				Debug.LogError(_www.error);
			
				MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<ErrorPopup>();
				((ErrorPopup) MenuManager.Instance.CurrentPopup).SetError(ErrorPopup.Error.DELETE_FAILED);
				MenuManager.Instance.CurrentPopup.Enable();
			}
		}
		else {
			Debug.LogError(_www.error);
			
			MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<ErrorPopup>();
			((ErrorPopup) MenuManager.Instance.CurrentPopup).SetError(ErrorPopup.Error.DELETE_FAILED);
			MenuManager.Instance.CurrentPopup.Enable();
		}
	}
	
	#endregion
	#region download
	
	// download level
	public void DownloadLevel(string levelID, bool loadLevel) {
		form = new WWWForm();
		form.AddField("user_id", userID);
		form.AddField("level_id", levelID);
		
		// Sends -1 for rating and both tags, as LoadLevel does.
		form.AddField("rating", -1);	
		form.AddField("tag1", -1);
		form.AddField("tag2", -1);
		
		www = new WWW(baseURL + downloadURL, form);
		
		StartCoroutine(DownloadSuccess(www, loadLevel));
	}
	
	// load level
	public void LoadLevel(string levelID) {
		form = new WWWForm();
		form.AddField("user_id", userID);
		form.AddField("level_id", levelID);
		
		form.AddField("rating", -1);	
		form.AddField("tag1", -1);
		form.AddField("tag2", -1);
		
		www = new WWW(baseURL + loadLevelURL, form);
		
		StartCoroutine(LoadLevelSuccess(www));
	}
	
	/// <summary>
	/// The download reply text is not read; on success and with loadLevel set, the same form is
	/// posted again to the load script.
	/// </summary>
	IEnumerator DownloadSuccess(WWW _www, bool loadLevel) {
		// this request's form, before another request replaces the field
		WWWForm loadForm = form;
		yield return _www;
		
		if (_www.error == null) {
			if (loadLevel) {
				_www = new WWW(baseURL + loadLevelURL, loadForm);
				
				StartCoroutine(LoadLevelSuccess(_www));
			}
		}
		else {
			Debug.LogError(_www.error);
		}
	}
	
	IEnumerator LoadLevelSuccess(WWW _www) {
		yield return _www;
		
		if (_www.error == null) {
			// Compared as exact text; the not-found popup appears only while UserLevelsMenu is
			// open, otherwise the reply is silently ignored.
			if (_www.text == "Level not found.") {
				if (MenuManager.Instance.CurrentMenuName == "UserLevelsMenu") {
					MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<ErrorPopup>();
					((ErrorPopup) MenuManager.Instance.CurrentPopup).SetError(ErrorPopup.Error.LEVEL_NOT_FOUND);
					MenuManager.Instance.CurrentPopup.Enable();
				}
			}
			else {
				// The level is parsed before the server and level markers are reset and the
				// transition to InGameMenu starts.
				LevelData.ConvertStringToLevel(_www.text);
				LevelData.CurrentServerLevel = null;
				LevelData.CurrentLevel = -1;
				MenuManager.Instance.StartTransition (MenuManager.Instance.gameObject.GetComponent<InGameMenu>());
			}
		}
		else {
			Debug.LogError(_www.error);
		}
	}
	
	#endregion
	#region preloadLevels
	
	// preload levels
	public void LoadNewestLevels (ServerLevel[] newLevels, int startIndex) {
		// Each Load*Levels method sends a start index and hands its target array to
		// LoadLevelsSuccess, which feeds the reply to PreloadLevels.
		form = new WWWForm();
		form.AddField("index", startIndex);
		
		www = new WWW(baseURL + downloadNewestURL, form);
		
		StartCoroutine(LoadLevelsSuccess(www, newLevels));
	}
	
	// preload levels
	public void LoadPopularLevels (ServerLevel[] popularLevels, int startIndex) {
		form = new WWWForm();
		form.AddField("index", startIndex);
		
		www = new WWW(baseURL + downloadPopularURL, form);
		
		StartCoroutine(LoadLevelsSuccess(www, popularLevels));
	}
	
	// preload levels
	public void LoadBestRatedLevels (ServerLevel[] bestRatedLevels, int startIndex) {
		form = new WWWForm();
		form.AddField("index", startIndex);
		
		www = new WWW(baseURL + downloadBestRatedURL, form);
		
		StartCoroutine(LoadLevelsSuccess(www, bestRatedLevels));
	}
	
	// load levels
	public void LoadUserIDLevels (ServerLevel[] userIDLevels, string _userID, int startIndex) {
		form = new WWWForm();
		// Uses the _userID argument, not the stored userID.
		form.AddField("user_id", _userID);
		form.AddField("index", startIndex);
		
		www = new WWW(baseURL + downloadUserIDURL, form);
		
		StartCoroutine(LoadLevelsSuccess(www, userIDLevels));
	}
	
	// preload levels
	public void LoadCodeLevels(ServerLevel[] codeLevels, string levelCode, int startIndex) {
		form = new WWWForm();
		form.AddField("level_id", levelCode);
		form.AddField("index", startIndex);
		
		www = new WWW(baseURL + downloadCodeURL, form);
		
		StartCoroutine(LoadLevelsSuccess(www, codeLevels));
	}
	
	// get all levels ids and preload them
	IEnumerator LoadLevelsSuccess(WWW _www, ServerLevel[] levels) {
		yield return _www;
		
		if (_www.error == null) {
			PreloadLevels(_www.text, levels);
		}
		else {
			Debug.LogError(_www.error);
			
			// The NO_INTERNET popup is not shown while MainMenu is open.
			if (MenuManager.Instance.CurrentMenuName != "MainMenu") {
				MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<ErrorPopup>();
				((ErrorPopup) MenuManager.Instance.CurrentPopup).SetError(ErrorPopup.Error.NO_INTERNET);
				MenuManager.Instance.CurrentPopup.Enable();
			}
		}
	}
	
	/// <summary>
	/// Expects levels to have at least ten slots. Example: "AB12\nCD34\n" splits into three entries
	/// ending with an empty one, so slots 2 to 9 are nulled and IDs are requested for slots 0 and
	/// 1; an empty reply splits into one empty entry and shows NOT_FOUND.
	/// </summary>
	public void PreloadLevels(string data, ServerLevel[] levels) {
		levelIDs = data.Split('\n');
		levelsLoaded = 0;

		// Destroys the thumbnails in the first ten slots; the slot objects themselves are
		// overwritten or nulled later.
		for (levelIter = 0; levelIter < 10; levelIter++) {
			if (levels[levelIter] != null) {
				Destroy(levels[levelIter].Thumb);
			}
		}
		
		// clear list
		if (levelIDs[levelIDs.Length - 1] != string.Empty) {
			// Without a trailing empty entry, clearing starts after the last ID.
			levelIter = levelIDs.Length;
		}
		else {
			levelIter = levelIDs.Length - 1;
		}
		for (; levelIter < 10; levelIter++) {
			levels[levelIter] = null;
		}
			
		// Requires the current menu to be a SharedLevelsMenu, since it is cast without a check.
		if (levelIDs.Length == 1) {
			((SharedLevelsMenu) MenuManager.Instance.CurrentMenu).UpdateLevels(levels);
			
			MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<ErrorPopup>();
			((ErrorPopup) MenuManager.Instance.CurrentPopup).SetError(ErrorPopup.Error.NOT_FOUND);
			MenuManager.Instance.CurrentPopup.Enable();
		}
		else {
			// The final split entry is skipped, and only IDs of exactly four characters get a
			// request.
			for (levelIter = 0; levelIter < levels.Length; levelIter++) {
				// not the last empty space
				if (levelIter < levelIDs.Length - 1) {
					if (levelIDs[levelIter].Length == 4) {
						form = new WWWForm();
						form.AddField("level_id", levelIDs[levelIter]);
						// levelIter is passed by value, so each coroutine writes to its own slot
						// even though the loop continues.
						StartCoroutine(PreloadLevelSuccess(new WWW(baseURL + preloadLevelURL, form), levels, levelIter));
					}
				}
			}
		}
	}
	
	IEnumerator PreloadLevelSuccess(WWW _www, ServerLevel[] levels, int index) {
		// Captures the list this request belongs to before yielding.
		string[] batchIDs = levelIDs;
		yield return _www;
		
		// a newer list has started loading and counts its own levels
		if (batchIDs != levelIDs) {
			yield break;
		}
		
		if (_www.error == null) {
			// On failure the slot is not written and keeps whatever it held before.
			levels[index] = new ServerLevel(_www.text);
				
			// Failures are counted as well, so one failed request does not block the final menu
			// update.
			levelsLoaded++;
		}
		else {
			Debug.LogError(_www.error);
				
			levelsLoaded++;
		}
			
		// don't update if we switched to another screen
		if (levelsLoaded == levelIDs.Length - 1) {
			if (MenuManager.Instance.CurrentMenuName == "SharedLevelsMenu") {
				((SharedLevelsMenu) MenuManager.Instance.CurrentMenu).UpdateLevels(levels);
			}
		}
	}
	
	#endregion
	#region rate
	
	// rate level
	public void RateLevel(int rating, int tag1, int tag2, string levelID) {
		form = new WWWForm();
		form.AddField("rating", rating);
		form.AddField("tag1", tag1);
		form.AddField("tag2", tag2);
		form.AddField("user_id", userID);
		form.AddField("level_id", levelID);
		
		www = new WWW(baseURL + rateURL, form);
		
		StartCoroutine(RateSuccess(www));
	}
	
	/// <summary>
	/// A successful reply needs no handling; only errors are logged.
	/// </summary>
	IEnumerator RateSuccess(WWW _www) {
		yield return _www;
		
		if (_www.error == null) {
			
		}
		else {
			Debug.LogError(_www.error);
		}
	}
	
	/// <summary>
	/// The caller builds the form; the parameter hides the statsForm field.
	/// </summary>
	public void GetSharedStats(WWWForm statsForm) {
		StartCoroutine(SharedStatsSuccess(new WWW(baseURL + totalDownloadsURL, statsForm)));
	}
	
	IEnumerator SharedStatsSuccess(WWW _www) {
		yield return _www;
		
		if (_www.error == null) {
			Debug.Log(_www.text);
			// Expects at least two lines: total downloads first, then the value passed to
			// UpdateNumShared.
			string[] parts = _www.text.Split('\n');
			int _totalDownloads = 0;
			if (int.TryParse(parts[0], out _totalDownloads)) {
				// Example: a server total of 40 with 5 deleted downloads gives 45; if the saved
				// TotalDownloads is 42, the score message shows 45.
				totalDownloads = int.Parse(parts[0]) + HandleData.DeletedDownloads;
				if (totalDownloads - HandleData.TotalDownloads > 0) {
					MenuManager.Instance.CurrentPopup = MenuManager.Instance.GetComponent<MessagePopup>();
					MenuManager.Instance.CurrentPopup.Enable();
					MenuManager.Instance.GetComponent<MessagePopup>().InitScoreMessage(totalDownloads);
				}
				MenuManager.Instance.GetComponent<MainMenu>().UpdateNumShared(parts[1]);
			}
			// Achievements are checked after any successful reply, even one whose first line is
			// not a number.
			Achievements.CheckAchievements();
			Achievements.UpdateScore();
		}
		else {
			Debug.LogError(_www.error);
		}
	}
	
	public void GetRatedLevel(WWWForm statsForm) {
		StartCoroutine(RatedLevelSuccess(new WWW(baseURL + ratedLevelURL, statsForm)));
	}
	
	IEnumerator RatedLevelSuccess(WWW _www) {
		yield return _www;
		
		if (_www.error == null) {
			// Requires LevelData.CurrentServerLevel to be set before the reply arrives.
			LevelData.CurrentServerLevel.LevelRated = HandleData.StringToBool(true, _www.text);
		}
		else {
			Debug.LogError(_www.error);
		}
	}
	
	public void GetLevelStats(UserLevelData data, WWWForm statsForm) {
		StartCoroutine(LevelStatsSuccess(new WWW(baseURL + loadLevelInfoURL, statsForm), data));
	}
	
	IEnumerator LevelStatsSuccess(WWW _www, UserLevelData data) {
		yield return _www;
		
		if (_www.error == null) {
			// The raw reply text goes unparsed to the caller's UserLevelData.
			data.UpdateData(_www.text);
		}
		else {
			Debug.LogError(_www.error);
		}
	}
	
	#endregion
}
