/*
 * Drives the shared-levels browser: it builds a grid of ten thumbnail slots with star ratings, a
 * row of five tabs, a preview panel and spinning load icons, then fills them from server results.
 * Tab and arrow clicks call UpdateLevelData or LoadCodeLevels, which show the load icons and ask
 * Database for one page. Input is ignored until UpdateLevels receives a non-null array, which
 * hides the icons, lays out the thumbnails and previews the first level. Clicking the preview
 * spends a credit, records the level as last played and moves to InGameMenu. Enable builds all
 * assets; Disable destroys them, so each opening starts from a fresh build.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharedLevelsMenu : Menu {
	private GUIQuad preview, previewImage, previewRating, play;
	
	/// <summary>
	/// Size of the preview panel in tiles, used for both its drawn rectangle and its click bounds.
	/// </summary>
	private int horiSidesPreview = 23, vertSidesPreview = 6;
	
	private GameObject sharedLevelsMenu;
	
	/// <summary>
	/// Tab widths in tiles, in the same order as tabsText; the tab index is used as a mode number,
	/// where 3 is last played and 4 is search.
	/// </summary>
	private List<int> horiTabs = new List<int>(new int[] { 4, 4, 5, 5, 3 });
	private List<bool> tabsActive = new List<bool>(new bool[] { false, false, false, false, false });
	private List<string> tabsText = new List<string>(new string[] { "Newest", "Popular", "Best Rated", "Last Played", "Search" });
	/// <summary>
	/// -1 means no tab has been chosen yet; UpdateTab then falls back to tab 0. Disable does not
	/// reset it, so reopening the menu reselects the previous tab.
	/// </summary>
	private int tabActive = -1;
	private List<GUIQuad> tabQuads = new List<GUIQuad>();
	private int totalWidth;
	/// <summary>
	/// Running centre-to-centre offset of the tabs in tiles; it is summed by InitTabs and zeroed
	/// again in InitAssets.
	/// </summary>
	private float currentTotal;
	
	private int tabIter;
	
	/// <summary>
	/// Each tab's Database request writes into its own ten-entry array, matching the ten grid
	/// slots.
	/// </summary>
	private ServerLevel[] newLevels = new ServerLevel[10], popularLevels = new ServerLevel[10], bestRatedLevels = new ServerLevel[10], codeLevels = new ServerLevel[10], lastPlayedLevels = new ServerLevel[10];
	
	/// <summary>
	/// Most recently started level IDs, newest first, capped at lastPlayedLimit and held only in
	/// this component's memory.
	/// </summary>
	private List<string> lastPlayedIDs = new List<string>();
	private string lastPlayedLevelIDs = string.Empty;
	private int lastPlayedLimit = 10;
	
	/// <summary>
	/// True while a request is pending; it blocks clicks on thumbnails, arrows, preview and tabs
	/// and drives the load-icon spin.
	/// </summary>
	private bool loadData;
	
	/// <summary>
	/// Delays the first data load after Enable by the menu transition time.
	/// </summary>
	private Timer updateTimer = new Timer(GlobalData.TRANSITION_TIME);
	
	private List<GUIQuad> ratingQuads = new List<GUIQuad>();
	private GUIQuad tempRating;
	
	private GUIQuad[] tags = new GUIQuad[GlobalData.NUMBER_OF_TAGS];
	private Vector3 baseTagPosition = new Vector3(-1.0f, 0.705f, -2.5f);
	
	private GUIQuad downloadsIcon;

	// Variables for loading screen.
	private GUIQuad[] loadIcons = new GUIQuad[10];
	/// <summary>
	/// 30 degrees about the z axis, applied each time rotationTimer fires.
	/// </summary>
	private Vector3 loadRotation = new Vector3(0, 0, 30f);
	private Timer rotationTimer = new Timer(0.08f);

	/// <summary>
	/// The array last passed to UpdateLevels; slot i of the grid shows levels[i], and null means
	/// nothing is shown.
	/// </summary>
	private ServerLevel[] levels;

	// Properties
	public bool LoadData { 
		set { loadData = value; }
	}


	public override void Init(MenuManager _manager) {
		manager = _manager;
		
		InitPrefabs();
		
		numHorizontal = 5;
		numVertical = 2;
		// Spreads the five columns over 0.615 of the screen when GlobalData.screen_resolution is
		// 1.3333333, narrowing as that value grows, e.g. 0.3075 at twice that value.
		horiWidth = 0.615f / (GlobalData.screen_resolution / 1.3333333f);
		vertHeight = 0.205f;
		vertOffset = 0.53f;
		
		horiSides = 3;
		vertSides = 3;
	}
	
	/// <summary>
	/// Rebuilds every menu object under a new sharedLevelsMenu parent. Counters are zeroed first
	/// because InitTabs and InitLevelButtons add to them, and ResetPage must run before
	/// InitLevelButtons so numLevels is 10 and exactly ten slots are built.
	/// </summary>
	public void InitAssets() {
		previousNumLevels = 0;
		totalWidth = 0;
		currentTotal = 0;
		
		sharedLevelsMenu = new GameObject();
		sharedLevelsMenu.name = "sharedLevelsMenu";
		sharedLevelsMenu.transform.parent = manager.MenuHolder.transform;
		
		UpdateScreen();
		
		InitArrows(sharedLevelsMenu.transform, 0.12f);

		ResetPage();
		
		InitBackButton(sharedLevelsMenu.transform);
		
		InitScoreButton(sharedLevelsMenu.transform);
	
		// Returning from a shared level gives one score point and counts the play once; clearing
		// the flag before saving stops a second reward on the next opening.
		if (LevelData.ServerLevelPlayed) {
			HandleData.AddScore(1);
			LevelData.ServerLevelPlayed = false;
			HandleData.SharedLevelsPlayed++;
			HandleData.SaveGame();
	
			Achievements.CheckAchievements();
		}
		
		UpdateScore();

		InitLevelButtons(sharedLevelsMenu.transform);
		
		InitTabs();
		InitPreview();
	
		InitBackground(sharedLevelsMenu.transform, backgroundTex);
	
		// Eight tag quads are created hidden; UpdatePreview shows at most two of them.
		for (guiQuadIterator = 0; guiQuadIterator < tags.Length; guiQuadIterator++) {
			GUIQuads.Add(tags[guiQuadIterator] = GUIItem.InitTag(guiQuadIterator, 1.2f));
			tags[guiQuadIterator].transform.parent = sharedLevelsMenu.transform;
			tags[guiQuadIterator].Disable();
		}

		// Both timers are stopped here; Enable later restarts updateTimer, and EnableLoadData
		// starts rotationTimer.
		if (!updateTimer.Initialized) {
			updateTimer.Initialize();
		}
		updateTimer.SetStart(false);
		
		if (!rotationTimer.Initialized) {
			rotationTimer.Initialize();
		}
		rotationTimer.SetStart(false);
	}
	
	/// <summary>
	/// Builds the preview panel and its children. The image comes from InitImageRectangle, which
	/// appends to imageQuads, so it is the last entry. Stars, image and text stay empty until
	/// UpdatePreview fills them.
	/// </summary>
	private void InitPreview() {
		GUIQuads.Add(preview = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		GUIItem.AddRectangleButton(horiSidesPreview, vertSidesPreview, preview.gameObject, 1, 1); 
		preview.SetPosition(SetPositionMiddle(0.5f, 0.26f, preview.transform.localScale.x, preview.transform.localScale.y, preview));
		preview.Depth = menuItemDepth;
		preview.transform.parent = sharedLevelsMenu.transform;
		preview.SetBoundsScale(new Vector3(horiSidesPreview + 2, vertSidesPreview + 2, 0));
		preview.GetComponent<GUIQuad>().Material.SetColor("_TintColor", GUIItem.NO_COLOR);
		
		InitImageRectangle(preview, 5, 5, 6.0f, 4.6f);
		
		previewImage = imageQuads[imageQuads.Count-1];
		previewImage.Depth = imageItemDepth;
		previewImage.SetPosition(preview.transform.position - new Vector3(1.725f, -0.025f, 0.0f));
		
		InitTextField(preview.gameObject, 1);
		textField.SetPosition(textField.transform.position + new Vector3(0.681f, 0.369f, 0.0f));
		textField.Depth = imageItemDepth;
		textField.SetScale(new Vector3(1.124f, 1.155f, 0));
		
		AddTextFieldText(new Vector3(1.6f, -0.15f, 0), new Vector3(1.6f, 0.145f, 0), new Vector3(1.15f, 0.145f, 0));
		
		GUIQuads.Add(play = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		play.Init(preview.transform, "playIcon", (Texture2D)Resources.Load("Textures/LevelEditor/test"), SetPositionMiddle(0.5f, 0.5f, 3, 3, play));
		play.SetPosition(textField.transform.position + new Vector3(1.4f, 0.0f));
		play.Depth = imageItemDepth - 0.25f;

		GUIQuads.Add(previewRating = GUIItem.InitStars(5, true));
		previewRating.SetPosition(preview.transform.position + new Vector3(-0.26f, -0.14f));
		previewRating.transform.parent = preview.transform;
		previewRating.SetScale(new Vector3(1.5f, 1.5f, 1));
		previewRating.Depth = menuItemDepth-0.5f;
		previewRating.GetComponent<Stars>().Depth = menuItemDepth-0.5f;
		previewRating.renderer.enabled = false;
		
		GUIQuads.Add(downloadsIcon = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		downloadsIcon.Init(preview.transform, "downloadsIcon", (Texture2D)Resources.Load("Textures/Menu/downloads"), SetPositionMiddle(0.5f, 0.5f, 1.2f, 1.2f, downloadsIcon));
		downloadsIcon.SetPosition(preview.transform.position - new Vector3(-2.2f, 0.14f));
		downloadsIcon.Depth = imageItemDepth;
		
		AddText(preview.transform.position, "Downloads", string.Empty, GlobalData.Scale(34), GUIItem.NormalTextColor, preview.transform);
		UpdateText("Downloads", preview.transform.position - new Vector3(-2.025f, 0.14f));
		UpdateText("Downloads", TextAnchor.MiddleRight);
	}

	/// <summary>
	/// Centres the tab row. totalWidth adds one tile between tabs: 4+5+6+6+4 = 25. Each centre
	/// moves by half the previous width, half the current width and 2, giving offsets 0, 6, 12.5,
	/// 19.5 and 25.5, plus a small screen-fraction nudge per tab.
	/// </summary>
	private void InitTabs() {
		for (horiIter = 0; horiIter < horiTabs.Count; horiIter++) {
			totalWidth += horiTabs[horiIter] + (horiIter > 0 ? 1 : 0);
		}
		
		for (horiIter = 0; horiIter < horiTabs.Count; horiIter++) {
			if (horiIter > 0) {
				currentTotal += horiTabs[horiIter - 1] + 2 + (horiTabs[horiIter] - horiTabs[horiIter - 1]) * 0.5f;
			}
			
			GUIQuads.Add(tempLevelQuad = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
			GUIItem.AddTabButton(horiTabs[horiIter], vertSides, tempLevelQuad.gameObject, 1, 1, 0, 2);
			tempLevelQuad.SetPosition(SetPositionMiddle((1.0f - totalWidth * GlobalData.INGAME_TILE_SIZE.x / screenSize.x) * 0.5f + currentTotal * GlobalData.INGAME_TILE_SIZE.x / screenSize.x - 0.028f + 0.015f * horiIter, 1, tempLevelQuad.transform.localScale.x, tempLevelQuad.transform.localScale.y, tempLevelQuad));
			tempLevelQuad.Depth = menuItemDepth;
			tempLevelQuad.transform.parent = sharedLevelsMenu.transform;
			tempLevelQuad.SetBoundsScale(new Vector3(horiTabs[horiIter] + 2, vertSides + 1, 0));
			tabQuads.Add(tempLevelQuad);
			
			// The tab's text key equals its label, so later calls can recolour and move it by that
			// label.
			AddText(tempLevelQuad.transform.position + new Vector3(0, 0.2f), tabsText[horiIter], tabsText[horiIter], GlobalData.Scale(24), GUIItem.NormalTextColor, sharedLevelsMenu.transform);
		}
	}
	
	/// <summary>
	/// Creates load icons and rating stars only for page 0, giving one of each per grid cell.
	/// Buttons are added only for indices between previousNumLevels and numLevels, so a second call
	/// adds no duplicate slots. Columns sit evenly across horiWidth around the screen centre, and
	/// rows at vertOffset and vertOffset+vertHeight.
	/// </summary>
	protected override void InitLevelButtons(Transform parent) {
		factor = numVertical * numHorizontal;
		
		for (pageIter = 0; pageIter < numPages; pageIter++) {
			for (vertIter = 0; vertIter < numVertical; vertIter++) {
				for (horiIter = 0; horiIter < numHorizontal; horiIter++) {
					currentLevel = horiIter + numHorizontal*vertIter + numHorizontal*numVertical*pageIter;

					if (pageIter == 0) {
						// Loading screen.
						GUIQuads.Add(tempLevelQuad = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
						tempLevelQuad.transform.localScale = new Vector3(3.5f, 3.5f, 1);
						tempLevelQuad.Init(parent, "loadIcon#" + (currentLevel + 1), (Texture2D)Resources.Load("Textures/Menu/loadicon1"), SetPositionMiddle((1 - horiWidth) * 0.5f + (numHorizontal > 1 ? (horiWidth / (numHorizontal-1)) : 0) * horiIter, vertOffset + (vertHeight / (numVertical-1)) * vertIter, tempLevelQuad.transform.localScale.x, tempLevelQuad.transform.localScale.y, tempLevelQuad));
						tempLevelQuad.Depth = menuItemDepth;
						loadIcons[currentLevel] = tempLevelQuad;
						
						// Ratings.
						GUIQuads.Add(tempRating = GUIItem.InitStars(5, true));
						tempRating.SetPosition(tempLevelQuad.transform.position + new Vector3(-0.02f, -0.3f));
						tempRating.transform.parent = parent;
						tempRating.renderer.enabled = false;
						tempRating.SetScale(new Vector3(0.8f, 0.8f, 1));
						tempRating.Depth = menuItemDepth-0.5f;
						tempRating.GetComponent<Stars>().Depth = menuItemDepth-0.5f;
						tempRating.Disable();
						
						ratingQuads.Add(tempRating);
					}
					
					if (currentLevel < numLevels && currentLevel >= previousNumLevels) {
						// The actual button.
						GUIQuads.Add(tempLevelQuad = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
						tempLevelQuad.transform.localScale = new Vector3(3, 2.3f, 1);
						GUIItem.AddRectangleButton(horiSides, vertSides, tempLevelQuad.gameObject, 3, 2.3f, 0, 3);
						tempLevelQuad.Init(parent, "thumbnail", null, SetPositionMiddle((1 - horiWidth) * 0.5f + (numHorizontal > 1 ? (horiWidth / (numHorizontal-1)) : 0) * horiIter, vertOffset + (vertHeight / (numVertical-1)) * vertIter, tempLevelQuad.transform.localScale.x, tempLevelQuad.transform.localScale.y, tempLevelQuad));
						tempLevelQuad.Depth = menuItemDepth;
						tempLevelQuad.SetBoundsScale(new Vector3(horiSides + 2, vertSides + 2, 0));
						tempLevelQuad.Disable();
						
						levelQuads.Add(tempLevelQuad);
						
						tempLevelQuad.renderer.enabled = false;
					}
				}
			}
		}
		
		previousNumLevels = numLevels;
		
		UpdateLevelQuads();
	}
	
	/// <summary>
	/// A non-null array ends loading. A full tenth slot means another page may exist: numLevels
	/// covers the pages up to this one and one more, and numPages becomes, e.g., 20/10 = 2 on page
	/// 0, which enables the right arrow. Last played (tab 3) never pages. A null array clears the
	/// preview and hides every thumbnail and highlight instead.
	/// </summary>
	public void UpdateLevels(ServerLevel[] _levels) {
		if (_levels != null) {
			loadData = false;
			rotationTimer.SetStart(false);
			for (levelIter = 0; levelIter < factor; levelIter++) {
				loadIcons[levelIter].Disable();
			}
			
			if (_levels[9] == null || tabActive == 3) {
				arrowRight.Disable();
			}
			else {
				arrowRight.Enable();
				numLevels = (currentPage + 2) * 10;
				numPages = Mathf.CeilToInt((float)numLevels / (numHorizontal * numVertical));
			}
		}
		else {
			UpdateText("Rating", string.Empty);
			UpdateText("Downloads", string.Empty);
			UpdateText("LevelName", string.Empty);
			UpdateText("UserName", string.Empty);
			UpdateText("By", string.Empty);
			
			for (guiQuadIterator = 0; guiQuadIterator < tags.Length; guiQuadIterator++) {
				tags[guiQuadIterator].Disable();
			}
			
			previewImage.renderer.enabled = false;
			previewRating.GetComponent<Stars>().Rating = 0;
			
			for (levelIter = 0; levelIter < factor; levelIter++) {
				levelQuads[levelIter].renderer.enabled = false;
				levelQuads[levelIter].HighlightChilds(false);
			}
		}

		levels = _levels;
		
		// Each slot is enabled, then shows a thumbnail and stars only when levels has a non-null
		// entry at that index.
		for (levelIter = 0; levelIter < levelQuads.Count; levelIter++) {
			levelQuads[levelIter].Enable();
			if (levels != null) {
				if (levelIter < levels.Length) {			
					if (levels[levelIter] != null) {
						EnableLevelQuad(levelIter);
					}
					else {
						DisableLevelQuad(levelIter);
					}
				}	
				else {
					DisableLevelQuad(levelIter);
				}
			}
			else {
				DisableLevelQuad(levelIter);
			}
		}
		
		// Selection returns to slot 0 so the preview matches the first result.
		levelClicked = 0;
		
		if (levels != null) {
			if (levels.Length > 0) {
				UpdatePreview(levels[0]);
			}
		}
	}

	/// <summary>
	/// Works on the slot given by the shared levelIter, which the loop in UpdateLevels has set to
	/// the current slot.
	/// </summary>
	private void EnableLevelQuad(int i) {
		levelQuads[levelIter].SetTexture(levels[levelIter].Thumb);
		levelQuads[levelIter].renderer.enabled = true;
		ratingQuads[levelIter].Enable();
		ratingQuads[levelIter].GetComponent<Stars>().Rating = levels[levelIter].Rating;
	}

	/// <summary>
	/// Bounds checks keep this from throwing when there are fewer slots than the index.
	/// </summary>
	private void DisableLevelQuad(int i) {
		if (levelIter < levelQuads.Count) {
			levelQuads[levelIter].renderer.enabled = false;
		}
		if (levelIter < ratingQuads.Count) {
			ratingQuads[levelIter].Disable();
		}
	}
	
	/// <summary>
	/// Moves one page and refetches that page for the active tab; search pages go through
	/// LoadCodeLevels. Going left from the last page re-enables the right arrow, and reaching page
	/// 0 hides the left arrow. Going right is allowed only while currentPage &lt; numPages-1.
	/// </summary>
	public override void ArrowsClicked() {
		if (arrowLeft.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
			if (currentPage == numPages-1) {
				arrowRight.Enable();
			}
			
			currentPage--;
			
			if (tabActive != 4) {
				UpdateLevelData(tabActive);
			}
			else {
				LoadCodeLevels();
			}
			
			if (currentPage == 0) {
				arrowLeft.Disable();
			}
		}
		
		if (arrowRight.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
			if (currentPage < numPages-1) {
				if (currentPage == 0) {
					arrowLeft.Enable();
				}
				
				currentPage++;
				
				if (tabActive != 4) {
					UpdateLevelData(tabActive);
				}
				else {
					LoadCodeLevels();
				}
			}
		}
	}
	
	/// <summary>
	/// Highlights the chosen slot, unhighlighting the previous one, and fills text, image, stars
	/// and tags from the level. A null level changes nothing.
	/// </summary>
	public void UpdatePreview(ServerLevel level) {
		if (level != null) {
			if (previousClicked != -1 && previousClicked != levelClicked) {
				levelQuads[previousClicked].HighlightChilds(false);
			}
			
			levelQuads[levelClicked].HighlightChilds(true);
			
			textField.Enable();
			
			UpdateText("LevelName", level.LevelName);
			UpdateText("UserName", level.UserID );
			UpdateText("By", "By:");
			
			UpdateText("Rating", level.Rating.ToString());
			UpdateText("Downloads", level.Downloads.ToString());
			
			previewImage.Enable();
			previewImage.SetTexture(level.Thumb);
			previewImage.renderer.enabled = true;
			previewImage.Material.SetColor("_TintColor", GUIItem.NORMAL_COLOR);

			previewRating.Enable();
			previewRating.GetComponent<Stars>().Rating = level.Rating;
						
			downloadsIcon.Enable();
			
			play.Enable();
			
			for (guiQuadIterator = 0; guiQuadIterator < tags.Length; guiQuadIterator++) {
				tags[guiQuadIterator].Disable();
			}
			
			// Tags holds two indices into tags, -1 meaning none. The first tag's left edge is
			// placed at baseTagPosition, and the second follows 0.025 to the right of the first.
			if (level.Tags[0] > -1) {
				tags[level.Tags[0]].Enable();
				tags[level.Tags[0]].transform.position = baseTagPosition + new Vector3(tags[level.Tags[0]].transform.localScale.x * 0.5f * GlobalData.INGAME_TILE_SIZE.x, 0);
			}
			
			if (level.Tags[1] > -1) {
				tags[level.Tags[1]].Enable();
				tags[level.Tags[1]].transform.position = tags[level.Tags[0]].transform.position + new Vector3((tags[level.Tags[0]].transform.localScale.x + tags[level.Tags[1]].transform.localScale.x) * 0.5f * GlobalData.INGAME_TILE_SIZE.x + 0.025f, 0, 0);
			}
		}
	}
	
	/// <summary>
	/// updateTimer fires once, one transition time after Enable, and loads the active tab; with
	/// tabActive -1 this selects tab 0. Clicks act only on mouse release, and only while no popup
	/// is open.
	/// </summary>
	public override void Update() {
		if (updateTimer.GetStart() && updateTimer.ExceedsLimit(true)) {
			if (tabActive == 4) {
				UpdateTab(tabActive);
				LoadCodeLevels();
			}
			else {
				UpdateTabs(tabActive);
			}
			
			updateTimer.SetStart(false);
		}
		
		if (manager.CurrentPopup == null) {
			if (!loadData) {
				for (levelIter = 0; levelIter < levelQuads.Count; levelIter++) {
					if (levelQuads[levelIter] != null) {
						levelQuads[levelIter].CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
					}
				}
			}
			
			arrowLeft.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
			arrowRight.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
			if (Input.GetMouseButtonUp(0)) {
				BackToMainMenu();
				if (!loadData) {
					ArrowsClicked();
					
					// A preview click starts the level instead of changing the selection, so a
					// press over both keeps the current choice.
					if (PreviewClicked()) {
						StartLevel();
					}
					else {
						if (levelClicked != -1) {
							previousClicked = levelClicked;
						}
						
						levelClicked = LevelClicked();
						
						if (levels != null) {
							// Refreshes the preview only for a new slot; a null entry is ignored
							// by UpdatePreview.
							if (levelClicked != -1 && levelClicked < numLevels && levelClicked != previousClicked) {
								UpdatePreview(levels[levelClicked]);
							}
						}
					}
					
					TabClicked();
				}
				base.Update();
			}
			BackToAndroid();
		}
	}

	/// <summary>
	/// Returns the index of the first slot under the pointer, or -1 if there is none.
	/// </summary>
	public override int LevelClicked() {
		for (levelIter = 0; levelIter < levelQuads.Count; levelIter++) {
			if (levelQuads[levelIter].MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
				return levelIter;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// While loading, every load icon turns 30 degrees each time rotationTimer's 0.08 second limit
	/// is exceeded.
	/// </summary>
	public void FixedUpdate() {
		if (loadData && rotationTimer.ExceedsLimit(true)) {
			for (levelIter = 0; levelIter < factor; levelIter++) {
				loadIcons[levelIter].transform.Rotate(loadRotation);
			}
		}
	}
	
	/// <summary>
	/// Does nothing unless the selected slot holds a level. Runs when the player has a credit or
	/// shared play is unlocked. The level ID is put at the front of last played: with ten IDs,
	/// inserting makes eleven and index 10, the oldest, is dropped; an ID already in the list keeps
	/// its place. A download is recorded only for a
	/// logged-in player who is not the author, and a credit is spent only when shared play is still
	/// locked. Without credit, the lite build opens GiftMenu; otherwise a buy popup appears.
	/// </summary>
	private void StartLevel() {
		if (levels != null && levelClicked != -1 && levels[levelClicked] != null) {
			if (HandleData.SharedCredits > 0 || HandleData.SharedUnlocked) {
				LevelData.ConvertStringToLevel(levels[levelClicked].LevelData);
				
				if (!lastPlayedIDs.Contains(levels[levelClicked].LevelID)) {
					lastPlayedIDs.Insert(0, levels[levelClicked].LevelID);
					
					if (lastPlayedIDs.Count > lastPlayedLimit) {
						lastPlayedIDs.RemoveAt(lastPlayedLimit);
					}
				}
				
				if (levels[levelClicked].UserID != HandleData.UserName && HandleData.UserName != string.Empty) {
					Database.Instance.DownloadLevel(levels[levelClicked].LevelID, false);
				}
				
				if (HandleData.SharedCredits > 0 && !HandleData.SharedUnlocked) {
					HandleData.SharedCredits--;
					HandleData.SaveGame();
				}
				
				LevelData.CurrentServerLevel = levels[levelClicked];
				LevelData.CurrentLevel = -1;
				
				manager.StartTransition(manager.gameObject.GetComponent<InGameMenu>());
			}
			else {
				if(GlobalData.isLiteVersion)
				{
					ToMenu(manager.GetComponent<GiftMenu>());
				}
				else
				{
					manager.CurrentPopup = manager.GetComponent<MessagePopup>();
					manager.CurrentPopup.Enable();
					manager.GetComponent<MessagePopup>().InitBuySharedMessage();
				}
			}
		}
	}
	
	/// <summary>
	/// Lowers the tab by the 0.2 that UpdateTab raised it, and restores its text colour and
	/// position.
	/// </summary>
	private void DisableTabActive() {
		tabsActive[tabActive] = false;
		
		tabQuads[tabActive].SetPosition(tabQuads[tabActive].transform.position - new Vector3(0, 0.2f));
		tabQuads[tabActive].HighlightChilds(false);
		UpdateText(tabsText[tabActive], GUIItem.NormalTextColor);
		UpdateText(tabsText[tabActive], tabQuads[tabActive].transform.position + new Vector3(0, 0.2f));
	}
	
	/// <summary>
	/// Raises and highlights the chosen tab, lowering the old one first while tabActive still names
	/// it. When no tab was active, the argument is ignored and tab 0 is used. It returns the index
	/// actually chosen.
	/// </summary>
	private int UpdateTab(int index) {
		if (tabActive != -1) {
			if (tabActive != index) {
				DisableTabActive();
			}
		}
		else {
			index = 0;
		}
		
		tabsActive[index] = true;

		tabActive = index;

		tabQuads[tabActive].SetPosition(tabQuads[tabActive].transform.position + new Vector3(0, 0.2f));
		tabQuads[tabActive].HighlightChilds(true);
		
		UpdateText(tabsText[tabActive], Color.white);
		UpdateText(tabsText[tabActive], tabQuads[tabActive].transform.position + new Vector3(0, 0.2f));
	
		return index;
	}
	
	/// <summary>
	/// Every tab change starts again from page 0.
	/// </summary>
	private void UpdateTabs(int index) {
		ResetPage();
		
		index = UpdateTab(index);

		UpdateLevelData(index);
	}
	
	public void UpdateCurrent() {
		if (tabActive != 4) {
			UpdateLevelData(tabActive);
		}
		else {
			LoadCodeLevels();
		}
	}
	
	/// <summary>
	/// Requests one page for the tab. Search shows no load icons here and opens the code popup.
	/// Last played sends its IDs as one newline-ended string, e.g. "A1\nB2\n". With no history it
	/// ends loading, so an empty grid shows.
	/// </summary>
	private void UpdateLevelData(int index) {
		if (index != 4) {
			EnableLoadData();
		}
		
		switch(index) {
		case 0:
			Database.Instance.LoadNewestLevels(newLevels, currentPage);
			break;
		case 1:
			Database.Instance.LoadPopularLevels(popularLevels, currentPage);
			break;
		case 2:
			Database.Instance.LoadBestRatedLevels(bestRatedLevels, currentPage);
			break;
		case 3:
			if (lastPlayedIDs.Count > 0) {
				lastPlayedLevelIDs = string.Empty;
				for (levelIter = 0; levelIter < lastPlayedIDs.Count; levelIter++) {
					lastPlayedLevelIDs += lastPlayedIDs[levelIter];
					lastPlayedLevelIDs += "\n";
				}
				Database.Instance.PreloadLevels(lastPlayedLevelIDs, lastPlayedLevels);
			}
			else {
				ResetLoadData();
			}
			break;
		case 4:			
			UpdateLevels(null);
		
			EnableCodePopup();
			break;
		}
	}
	
	/// <summary>
	/// A four-character entry is searched as a level code and any other non-empty entry as a user
	/// ID. With an empty entry, no request is made and loading ends, so an empty grid shows.
	/// </summary>
	private void LoadCodeLevels() {
		EnableLoadData();
		
		if (manager.GetComponent<CodePopup>().Code != string.Empty) {
			if (manager.GetComponent<CodePopup>().Code.Length == 4) {
				Database.Instance.LoadCodeLevels(codeLevels, manager.GetComponent<CodePopup>().Code, currentPage);
			}
			else {
				Database.Instance.LoadUserIDLevels(codeLevels, manager.GetComponent<CodePopup>().Code, currentPage);
			}
		}
		else {
			ResetLoadData();
		}
	}
	
	public void UnlockShared() {
		UpdateText("SHARED_CREDITS", string.Empty);
	}
	
	public void AddCredits() {
		UpdateText("SHARED_CREDITS", HandleData.SharedCredits + " credits left!");
	}

	/// <summary>
	/// Clears the grid and starts the spinning icons. Input stays blocked until UpdateLevels gets a
	/// non-null array or ResetLoadData is called.
	/// </summary>
	public void EnableLoadData() {
		UpdateLevels(null);
		
		loadData = true;
		rotationTimer.SetStart(true);
		
		for (levelIter = 0; levelIter < factor; levelIter++) {
			loadIcons[levelIter].Enable();
		}
	}
	
	public void ResetLoadData() {
		UpdateLevels (null);
		
		loadData = false;
		rotationTimer.SetStart(false);
		
		for (levelIter = 0; levelIter < factor; levelIter++) {
			loadIcons[levelIter].Disable();
		}
	}
	
	private void EnableCodePopup() {
		manager.CurrentPopup = GetComponent<CodePopup>();
		manager.GetComponent<CodePopup>().CodeList = codeLevels;
		manager.CurrentPopup.Enable();
	}
	
	private void TabClicked() {
		for (tabIter = 0; tabIter < tabQuads.Count; tabIter++) {
			if (tabQuads[tabIter].MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
				if (tabActive != tabIter) {
					UpdateTabs(tabIter);
				}
				else {
					if (tabIter == 4) {
						ResetPage();
						EnableCodePopup();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Resets to page 0 with one page of ten levels. The arrows must already exist.
	/// </summary>
	private void ResetPage() {
		currentPage = 0;
		numLevels = 10;
		numPages = Mathf.CeilToInt((float)numLevels / (numHorizontal * numVertical));
		arrowLeft.Disable();
	}
	
	private bool PreviewClicked() {
		return preview.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
	}
	
	/// <summary>
	/// Builds the menu, shows the first page's slots and empties them, then starts updateTimer so
	/// the data request waits for the transition. Credits are refreshed only when shared play is
	/// locked, outside the lite build.
	/// </summary>
	public override void Enable() {
		InitAssets();
		
		for (levelIter = currentPage * factor; levelIter < (currentPage+1) * factor; levelIter++) {
			if (levelIter < levelQuads.Count) {
				levelQuads[levelIter].Enable();
			
				if (levelIter < levelTextQuads.Count) {
					levelTextQuads[levelIter].Enable();
				}
				
				if (levelIter < imageQuads.Count) {
					imageQuads[levelIter].Enable();
				}
			}
		}

		UpdateLevels(null);
		
		levelClicked = 0;
		
		updateTimer.Reset();
		updateTimer.SetLimit(GlobalData.TRANSITION_TIME);
		updateTimer.SetStart(true);
		
		if (!HandleData.SharedUnlocked && !GlobalData.isLiteVersion) {
			HandleData.UpdateSharedCredits();
		}
		
		enabled = true;
	}
	
	/// <summary>
	/// Tab and rating lists are cleared because their objects are destroyed with sharedLevelsMenu
	/// and InitAssets appends new ones on the next Enable.
	/// </summary>
	public override void Disable() {
		if (tabActive != -1) {
			DisableTabActive();
		}
		
		DestroyAssets(sharedLevelsMenu);
		
		tabQuads.Clear();
		ratingQuads.Clear();
		
		enabled = false;
	}
}
