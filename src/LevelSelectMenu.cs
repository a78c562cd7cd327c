/*
 * Builds and runs the paged level-select screen: a grid of level thumbnails, twelve per page, with
 * lock and trophy overlays, arrows, a back button, a score display and one extra page after the
 * levels that holds a gift or buy popup. Enable loads thumbnails, picks the opening page from
 * LevelData.CurrentLevel and calls InitAssets, which rebuilds every quad under one parent object;
 * Disable destroys the overlays and hands that parent to DestroyAssets. Update reads the mouse
 * each frame while no page transition runs, and ArrowsClicked moves currentPage, where pages 0 to
 * numPages-1 hold levels and page numPages is the gift page.
 */
using UnityEngine;
using System.Collections;

public class LevelSelectMenu : Menu {

	private GameObject levelSelectMenu;
	/// <summary>
	/// Overlays indexed by level number; an entry stays null for a level that got no overlay of
	/// that kind, e.g. unlocked levels get no lock.
	/// </summary>
	private GUIQuad[] locks;
	private GUIQuad[] trophies;
	/// <summary>
	/// Texture for placeholder slots past the last real level; InitAssets picks it by version.
	/// </summary>
	private Texture2D soon;
	private Texture2D locked;
	private Texture2D unplayed;
	private Texture2D[] trophyBGs = new Texture2D[3]; // Bronze, Silver, Gold
	private GUIQuad giftScreen;
	private GUIQuad giftButton;

	public override void Init(MenuManager _manager) {
		manager = _manager;
		InitPrefabs();
		numHorizontal = 4;
		numVertical = 3;
		// Horizontal spread of the grid columns as a fraction of screen width: 0.585 when
		// screen_resolution is 1.3333, and smaller as it grows, e.g. about 0.439 at 1.7778.
		horiWidth = 0.585f / (GlobalData.screen_resolution/1.33333333f);
		vertHeight = 0.535f;
		vertOffset = 0.23f;
		horiSides = 3;
		vertSides = 3;
		// Slots per page (12); page * factor gives the first level index of a page throughout the
		// class.
		factor = numVertical*numHorizontal;
	}

	public void InitAssets() {
		// Reset to zero so InitLevelButtons creates a quad for every slot, starting at level 0.
		previousNumLevels = 0;
		numLevels = LevelData.TextAssets.Length;
		// E.g. 20 levels give ceil(20/12) = 2 pages; the lite build adds three pages more, whose
		// slots all become placeholder quads in InitLevelButtons.
		numPages = Mathf.CeilToInt((float)numLevels / (float)(numHorizontal * numVertical));
		if(GlobalData.isLiteVersion)
			numPages += 3;
		locks = new GUIQuad[LevelData.TextAssets.Length];
		trophies = new GUIQuad[LevelData.TextAssets.Length];
		soon = GlobalData.isLiteVersion ? Resources.Load("Textures/Misc/full_version") as Texture2D : Resources.Load("Textures/Misc/coming_soon") as Texture2D;
		locked = Resources.Load("Textures/Menu/lock") as Texture2D;
		unplayed = Resources.Load("Textures/Menu/score_bg") as Texture2D;
		trophyBGs[0] = Resources.Load("Textures/Menu/score_bg_bronze") as Texture2D;
		trophyBGs[1] = Resources.Load("Textures/Menu/score_bg_silver") as Texture2D;
		trophyBGs[2] = Resources.Load("Textures/Menu/score_bg_gold") as Texture2D;

		/***** Parent Game Objects *****/
		levelSelectMenu = new GameObject();
		levelSelectMenu.name = "levelSelectMenu";
		levelSelectMenu.transform.parent = manager.MenuHolder.transform;
		
		UpdateScreen();
		
		/***** Level buttons *****/
		InitLevelButtons(levelSelectMenu.transform);
		
		/***** Arrow buttons *****/
		InitArrows(levelSelectMenu.transform, 0f);
		
		/***** Back button *****/
		InitBackButton(levelSelectMenu.transform);
		
		/***** Score *****/
		InitScoreButton(levelSelectMenu.transform);
		
		UpdateScore();

		/***** Background *****/
		InitBackground(levelSelectMenu.transform, backgroundTex);
		// Must run before the page indicator is built, which counts the gift page as one extra
		// page when giftScreen exists.
		AddGiftScreen();

		/***** PageIndicator *****/
		InitPageIndicator(levelSelectMenu.transform, giftScreen == null ? 0 : 1);

		/***** Transition *****/
		trans = levelSelectMenu.AddComponent<ThumbnailTransition>();
	}

	private void AddGiftScreen() {
		// The gift popup is centered and hidden until the user steps onto the page after the last
		// level page; its button sits at popupItemDepth, so clicks on it are tested at that depth.
		GUIQuads.Add(giftScreen = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		giftScreen.Init(levelSelectMenu.transform, "GIFT_SCREEN", (GlobalData.isLiteVersion 
		                                                           ? Resources.Load("Textures/Menu/buyScreen") 
		                                                           : Resources.Load("Textures/Menu/giftScreen")) as Texture2D, 
		                SetPositionMiddle(0.5f, 0.5f, 33.333333333f, 25f, giftScreen));
		giftScreen.Disable();
		giftButton = InitButton(giftScreen.transform, giftButton, quadPrefab, new Vector3(0f, -1.65f, 0f), popupItemDepth, 9, 2, 0.9f, 0.9f, true, "GIFT_BUTTON");
		AddText (giftButton.transform.position, "GIFT",
		         GlobalData.isLiteVersion ? "Buy Ichi! " : "Gift Ichi!", 
		         GlobalData.Scale(34), 
		         GUIItem.NormalTextColor,
		         giftButton.transform);
	}

	public override void Update() {
		// All input is ignored while a page transition animates.
		if(!TransitionActive) {
			arrowLeft.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
			arrowRight.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
			// Only the twelve slots of the visible page get press feedback; the bound check skips
			// the gift page, whose indices lie past levelQuads.
			for(levelIter = currentPage * factor; levelIter < (currentPage + 1) * factor; levelIter++)
				if (levelIter < levelQuads.Count)
					levelQuads[levelIter].CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
			// gift button
			if(giftButton != null)
				giftButton.CheckPressed(GetPositionFromMouse(Input.mousePosition, popupItemDepth));
			if(Input.GetMouseButtonUp(0)) {
				if(giftButton != null && giftButton.MouseTouch(GetPositionFromMouse(Input.mousePosition, popupItemDepth))) {
					// In the full version the gift button opens a web page; the lite version only
					// logs.
					if(GlobalData.isLiteVersion) {
						Debug.Log("BUY ICHI!");
					}
					else {
						Application.OpenURL ("http://www.game-site.example");
						Debug.Log("GIFT ICHI!");
					}
				}
				ArrowsClicked();
				BackToMainMenu();
				levelClicked = LevelClicked();
				if(levelClicked != -1) {
					// Placeholder and locked slots also return an index, so both limits are
					// needed: e.g. with 5 levels unlocked, index 5 is refused.
					if(levelClicked < HandleData.LevelsUnlocked && levelClicked < LevelData.TextAssets.Length)
						StartLevel();
				}
				base.Update ();
			}
			BackToAndroid();
		}
	}

	/// <summary>
	/// Steps between level pages use the animated thumbnail transition; stepping onto or off the
	/// gift page instead disables the current page and redraws at once.
	/// </summary>
	public override void ArrowsClicked () {
		if(arrowLeft.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
			// Leaving the gift page: give back the right arrow and swap the gift popup for the
			// score display.
			if(currentPage == numPages - (giftScreen == null ? 1 : 0)) {
				arrowRight.Enable();
				if(giftScreen != null) {
					giftScreen.Disable ();
					score.Enable();
				}
			}
			if(currentPage == numPages) {
				DisableCurrentPage();
				currentPage --;
				UpdateLevelQuads();
			}
			else {
				trans.InitTransition(this, currentPage, currentPage - 1, levelQuads, numHorizontal, numVertical);
				currentPage --;
			}
			if(currentPage == 0)
				arrowLeft.Disable();
		}
		
		if(arrowRight.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
			if(currentPage < numPages) {
				if(currentPage == 0)
					arrowLeft.Enable();
				// E.g. with numPages = 2, a click on page 0 animates to page 1, and a click on
				// page 1 jumps straight to gift page 2.
				if(currentPage != numPages - 1) {
					trans.InitTransition(this, currentPage, currentPage + 1, levelQuads, numHorizontal, numVertical);
					currentPage ++;
				}
				else {
					DisableCurrentPage();
					currentPage ++;
					UpdateLevelQuads();
				}
				// On the gift page the right arrow is disabled and the popup replaces the score
				// display.
				if(currentPage == numPages - (giftScreen == null ? 1 : 0)) {
					arrowRight.Disable();
					if(giftScreen != null) {
						giftScreen.Enable ();
						score.Disable();
					}
				}
			}
		}
	}

	/* Initialize level buttons */
	protected override void InitLevelButtons(Transform parent) {
		for(pageIter = 0; pageIter < numPages; pageIter++) {
			for(vertIter = 0; vertIter < numVertical; vertIter++) {
				for(horiIter = 0; horiIter < numHorizontal; horiIter++) {
					// Slot index in page-major, row-major order: column + 4*row + 12*page, so slot
					// 13 is page 1, row 0, column 1; quads are appended to levelQuads in this same
					// order.
					currentLevel = horiIter + numHorizontal * vertIter + numHorizontal * numVertical * pageIter;
					if(currentLevel >= previousNumLevels) {
						GUIQuads.Add(tempLevelQuad = ((GameObject)Instantiate (quadPrefab)).transform.GetComponent<GUIQuad>());
						if(currentLevel < numLevels) {
							tempLevelQuad.transform.localScale = new Vector3(3f, 2.3f, 1f);
							GUIItem.AddRectangleButton(horiSides, vertSides, tempLevelQuad.gameObject, 3f, 2.3f, 0, 3);
							// Columns spread evenly over horiWidth, centered; rows start at
							// vertOffset and span vertHeight: with horiWidth 0.585, x is 0.2075,
							// 0.4025, 0.5975 and 0.7925, and y is 0.23, 0.4975 and 0.765.
							tempLevelQuad.Init(parent, "thumbnail", 
							                   LevelData.ThumbnailTextures[currentLevel],
							                   SetPositionMiddle((1f - horiWidth) * 0.5f + ((numHorizontal > 1 ? horiWidth / (numHorizontal - 1f) : 0f) * horiIter), vertOffset + (vertHeight / (numVertical - 1f) * vertIter), tempLevelQuad.transform.localScale.x, tempLevelQuad.transform.localScale.y, tempLevelQuad));
						}
						else {
							// Slots past the last real level get a larger placeholder quad with
							// the soon texture; Update never starts them.
							tempLevelQuad.transform.localScale = new Vector3(4f, 4f, 1f);
							GUIItem.AddRectangleButton(horiSides, vertSides, tempLevelQuad.gameObject, 4f, 4f, 0, 1);
							tempLevelQuad.Init(parent, "coming_soon", 
							                   soon,
							                   SetPositionMiddle((1f - horiWidth) * 0.5f + ((numHorizontal > 1 ? horiWidth / (numHorizontal - 1f) : 0f) * horiIter), vertOffset + (vertHeight / (numVertical - 1f) * vertIter), tempLevelQuad.transform.localScale.x, tempLevelQuad.transform.localScale.y, tempLevelQuad));
							tempLevelQuad.SetAlpha(1f);
							tempLevelQuad.Material.SetColor("_TintColor", GUIItem.NORMAL_COLOR);
						}
						tempLevelQuad.Depth = menuItemDepth;
						tempLevelQuad.SetBoundsScale(new Vector3(horiSides + 2, vertSides + 2, 0f));
						// Every quad starts disabled; Enable turns on only the opening page.
						tempLevelQuad.Disable();
						levelQuads.Add(tempLevelQuad);
						
						// Locks & Trophies
						if(currentLevel < numLevels) {
							// Locked level: thumbnail renderer hidden, children highlighted,
							// trophy and lock overlays created; the lock stays disabled until
							// Enable shows it for the visible page.
							if(currentLevel >= HandleData.LevelsUnlocked) {
								tempLevelQuad.SetAlpha(1f);
								trophies[currentLevel] = tempLevelQuad.AddQuadChild(quadPrefab, unplayed, 4.8f, new Vector3(-0.165f, -0.125f, 0.25f));
								locks[currentLevel] = tempLevelQuad.AddQuadChild(quadPrefab, locked, 2f, new Vector3(0f, 0f, 0.5f));
								trophies[currentLevel].renderer.enabled = false;
								levelQuads[currentLevel].renderer.enabled = false;
								levelQuads[currentLevel].HighlightChilds(true);
								locks[currentLevel].Disable();
							}
							else {
								// Unlocked level: trophy created and colored now, then hidden
								// until its page is shown.
								trophies[currentLevel] = tempLevelQuad.AddQuadChild(quadPrefab, unplayed, 4.8f, new Vector3(-0.165f, -0.125f, 0.25f));
								UpdateTrophyColor(currentLevel);
								trophies[currentLevel].Disable();
							}
						}
					}
				}
			}
		}
		// Later calls would add only slots from this count onward.
		previousNumLevels = numLevels;
		UpdateLevelQuads();
	}
	
	/* Start the clicked level */
	private void StartLevel() {
		// Loads the clicked level's data before moving to the in-game menu, and records it so
		// Enable can reopen on its page next time.
		LevelData.ConvertTextAssetToLevel(LevelData.TextAssets[levelClicked]);
		LevelData.CurrentLevel = levelClicked;
		LevelData.CurrentServerLevel = null;
		manager.StartTransition(manager.gameObject.GetComponent<InGameMenu>());
		Playtomic.Log.LevelCounterMetric("Started", LevelData.CurrentLevel, true);
	}

	/* Update the color of the trophy on the LevelSelectMenu */
	public void UpdateTrophyColor(int index) {
		// Gives a slot its unlocked look, then picks the trophy from LevelsPlayed: 0 hides it, 1
		// to 3 give bronze, silver and gold, any other value keeps the current texture.
		if(locks[index] != null)
			locks[index].renderer.enabled = false;
		
		trophies[index].renderer.enabled = true;
		levelQuads[index].renderer.enabled = true;			
		levelQuads[index].HighlightChilds(false);
		levelQuads[index].SetAlpha(1f);

		switch(HandleData.LevelsPlayed[index]) {
		case 0:
			trophies[index].renderer.enabled = false;
			break;
		case 1:
			trophies[index].SetTexture(trophyBGs[0]);
			break;
		case 2:
			trophies[index].SetTexture(trophyBGs[1]);
			break;
		case 3:
			trophies[index].SetTexture(trophyBGs[2]);
			break;
		}
	}
	
	/// <summary>
	/// StartCoroutine runs the body up to its first yield at once, so thumbnails are loaded before
	/// Enable goes on to InitAssets, which reads LevelData.ThumbnailTextures.
	/// </summary>
	IEnumerator LoadThumbnails() {
		LevelData.LoadThumbnails();
		yield return true;
	}
	
	IEnumerator DeleteThumbnails() {
		LevelData.DeleteThumbnails();
		yield return true;
	}

	public override void Enable() {
		StartCoroutine(LoadThumbnails());

		// Opens on the page of the current level, e.g. level 13 gives 13 / 12 = page 1; the last
		// level in the list opens the gift page numPages instead.
		currentPage = LevelData.CurrentLevel / factor;
		if(LevelData.CurrentLevel == LevelData.TextAssets.Length - 1)
			currentPage = numPages;
		InitAssets();
		levelClicked = 0;
		
		// Shows only this page's slots: locks for locked levels, recolored trophies for unlocked
		// ones.
		for(levelIter = currentPage * factor; levelIter < (currentPage + 1) * factor; levelIter++) {
			if(locks.Length > levelIter && locks[levelIter] != null && levelIter >= HandleData.LevelsUnlocked)
				locks[levelIter].Enable();
			if(trophies.Length > levelIter && trophies[levelIter] != null && levelIter < HandleData.LevelsUnlocked) {
				trophies[levelIter].Enable();
				UpdateTrophyColor(levelIter);
			}
			if(levelIter < levelQuads.Count) {
				levelQuads[levelIter].Enable();
				if(levelIter < levelTextQuads.Count)
					levelTextQuads[levelIter].Enable ();
				if(levelIter < imageQuads.Count)
					imageQuads[levelIter].Enable();
			}
		}
		// Gift page: hide score and right arrow and show the popup; any other page gets the right
		// arrow back.
		if(currentPage == numPages) {
			score.Disable();
			arrowRight.Disable();
			if(giftScreen != null)
				giftScreen.Enable();
		}
		else {
			if (giftScreen != null)
				giftScreen.Disable();
			arrowRight.Enable();
		}

		UpdatePageIndicator();
		enabled = true;
	}

	public override void Disable() {
		StartCoroutine(DeleteThumbnails());
		
		// Overlays are destroyed one by one before DestroyAssets removes the parent object.
		for(levelIter = 0; levelIter < numLevels; levelIter++) {
			if(locks != null && levelIter < locks.Length && locks[levelIter] != null)
				Destroy (locks[levelIter].gameObject);
			if(trophies != null && levelIter < trophies.Length && trophies[levelIter] != null)
				Destroy (trophies[levelIter].gameObject);
		}
		
		DestroyAssets(levelSelectMenu);
		enabled = false;
	}
}
