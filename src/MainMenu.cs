/*
 * Builds and runs the title screen: logo, start, shared-levels, create and credits buttons, two
 * social links, a sound toggle and a back button that quits the application. Enable rebuilds every
 * quad under one parent object through InitAssets and shows an ad banner when ads are on; Disable
 * hides the banner and passes the parent to DestroyAssets. Update acts on clicks only while no
 * popup is open, either switching menus through the manager's StartTransition, opening an external
 * page, quitting, or flipping the sound settings.
 */
using UnityEngine;

public class MainMenu : Menu {

	private GUIQuad logo;
	private GUIQuad startGame;
	private GUIQuad createLevels;
	private GUIQuad sharedLevels;
	private GUIQuad crayon;
	private GUIQuad credits;
	private GUIQuad facebook;
	private GUIQuad twitter;
	private GUIQuad music;
	/// <summary>
	/// Parent of every quad made in InitAssets; Disable hands it to DestroyAssets.
	/// </summary>
	private GameObject startMenu;

	public override void Init(MenuManager _manager) {
		manager = _manager;
		InitPrefabs();
	}

	/* Initialize assets */
	public void InitAssets() {
		/***** Parent Game Objects *****/
		startMenu = new GameObject();
		startMenu.name = "startMenu";
		startMenu.transform.parent = manager.MenuHolder.transform;
		
		UpdateScreen();

		/***** High Score button *****/
		InitScoreButton(startMenu.transform);

		/***** Logo & Text & Crayon *****/
		GUIQuads.Add(logo = ((GameObject)Instantiate(Resources.Load("Prefabs/StartMenu/Logo") as GameObject)).transform.GetComponent<GUIQuad>());
		GUIQuads.Add(crayon = ((GameObject)Instantiate(Resources.Load("Prefabs/StartMenu/Crayons") as GameObject)).transform.GetComponent<GUIQuad>());
		GUIQuads.Add(startGame = ((GameObject)Instantiate(Resources.Load("Prefabs/StartMenu/StartGame") as GameObject)).transform.GetComponent<GUIQuad>());
		GUIQuads.Add(createLevels = ((GameObject)Instantiate(Resources.Load("Prefabs/StartMenu/Create") as GameObject)).transform.GetComponent<GUIQuad>());
		GUIQuads.Add(sharedLevels = ((GameObject)Instantiate(Resources.Load("Prefabs/StartMenu/PlayMoreLevels") as GameObject)).transform.GetComponent<GUIQuad>());
		GUIQuads.Add(credits = ((GameObject)Instantiate(Resources.Load("Prefabs/StartMenu/Credits") as GameObject)).transform.GetComponent<GUIQuad>());
		GUIQuads.Add(facebook = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		GUIQuads.Add(twitter = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		startGame.SoundEffect = "ButtonPress";
		createLevels.SoundEffect = "ButtonPress";
		sharedLevels.SoundEffect = "ButtonPress";
		credits.SoundEffect = "ButtonPress";
		facebook.SoundEffect = "ButtonPress";
		twitter.SoundEffect = "ButtonPress";

		// scale objects to prefered sizes
		logo.transform.localScale = logo.transform.localScale * (GlobalData.AdsEnabled ? 8f : 10.5f);
		crayon.transform.localScale = crayon.transform.localScale * 7.5f;
		credits.transform.localScale = credits.transform.localScale * 7f;
		startGame.transform.localScale = startGame.transform.localScale * 11f;
		sharedLevels.transform.localScale = sharedLevels.transform.localScale * 9f;
		createLevels.transform.localScale = createLevels.transform.localScale * 9f;
		
		logo.Init(startMenu.transform, "Logo", 
		          SetPositionMiddle(0.5f, GlobalData.AdsEnabled ? 0.34f : 0.25f, logo.transform.localScale.x, logo.transform.localScale.y, logo));
		crayon.Init(startMenu.transform, "Crayon", 
		            SetPositionMiddleLeft(0f, 0.34f, crayon.transform.localScale.x, crayon.transform.localScale.y, crayon));
		facebook.Init(startMenu.transform, "Facebook", 
		              Resources.Load("Textures/Menu/facebook") as Texture2D, 
		              SetPositionBottomLeft(0.025f, 0.97f, 3.5f, 3.5f, facebook));
		twitter.Init(startMenu.transform, "Twitter", 
		             Resources.Load("Textures/Menu/twitter") as Texture2D, 
		             SetPositionBottomLeft(0.15f, 0.97f, 3.5f, 3.5f, twitter));
		// Replaces the anchored position: the icons form a row 0.75 units apart, twitter after
		// facebook and music after twitter.
		twitter.SetPosition(facebook.transform.position + new Vector3(0.75f, 0f, 0f));
		credits.Init(startMenu.transform, "Credits", SetPositionBottomRight(1f, 1f, credits.transform.localScale.x, credits.transform.localScale.y, credits));
		startGame.Init(startMenu.transform, "StartGame", SetPositionMiddle(0.5f, 0.7f, startGame.transform.localScale.x, startGame.transform.localScale.y, startGame));
		sharedLevels.Init(startMenu.transform, "Shared", SetPositionMiddle(0.22f, 0.65f, sharedLevels.transform.localScale.x, sharedLevels.transform.localScale.y, sharedLevels));
		createLevels.Init(startMenu.transform, "Create", SetPositionMiddle(0.77f, 0.58f, createLevels.transform.localScale.x, createLevels.transform.localScale.y, createLevels));
		
		// Side buttons are placed from the start button: shared 1.9 units left and 0.3 up
		// (subtracting -0.3 raises y), create 1.9 right and 0.5 up.
		sharedLevels.SetPosition(startGame.transform.position - new Vector3(1.9f, -0.3f, 0f));
		createLevels.SetPosition(startGame.transform.position + new Vector3(1.9f, 0.5f, 0f));
		
		/***** Background *****/
		InitBackground(startMenu.transform, backgroundTex);
		
		/***** Back button *****/
		InitBackButton(startMenu.transform);
		
		/***** Shared Levels Background *****/
		AddText (new Vector3(-1.78f, -0.475f, -3f), "NUM_SHARED", "???", GlobalData.Scale(32), GUIItem.NUM_SHARED_COLOR, startMenu.transform);
		// AddText appends its quad, so the last textQuads entry is the shared-levels count; it
		// shows ??? until UpdateNumShared replaces it, is tilted to 352 degrees and reparented to
		// the shared button so it follows that button.
		textQuads[textQuads.Count - 1].SetRotation(new Vector3(0, 0, 352));
		textQuads[textQuads.Count - 1].TextQuad.transform.parent = sharedLevels.transform;

		/***** Volume On/Off button *****/
		GUIQuads.Add(music = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		music.Init(startMenu.transform, "Music", 
		           Resources.Load("Textures/Menu/soundOn") as Texture2D, 
		           SetPositionBottomLeft(0.225f, 0.97f, 3.5f, 3.5f, music));
		music.SetPosition(twitter.transform.position + new Vector3(0.75f, 0f, 0f));
		// The highlight texture is the muted icon, so a highlighted button means sound is off; it
		// starts highlighted when music is disabled.
		music.HighlightMaterial = Resources.Load("Textures/Menu/soundOff") as Texture2D;
		if(!GlobalData.MusicEnabled)
			music.Highlight(true);
	}
	
	public override void Update() {
		// Press feedback covers five buttons; credits, back and music react on release without it.
		if(manager.CurrentPopup == null) {
			startGame.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
			sharedLevels.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
			createLevels.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
			facebook.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
			twitter.CheckPressed(GetPositionFromMouse(Input.mousePosition, menuItemDepth));
		}
		// Every click is ignored while a popup is open, and base.Update runs only on a release
		// with no popup.
		if(Input.GetMouseButtonUp(0) && manager.CurrentPopup == null) {
			if(startGame.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
				manager.StartTransition(manager.gameObject.GetComponent<LevelSelectMenu>());
				Playtomic.Log.CustomMetric("Single Player menu");
			}
			if(sharedLevels.MouseTouch (GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
				manager.StartTransition(manager.gameObject.GetComponent<SharedLevelsMenu>());
				Playtomic.Log.CustomMetric("User Created menu");
			}
			if(createLevels.MouseTouch (GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
				manager.StartTransition(manager.gameObject.GetComponent<UserLevelsMenu>());
				Playtomic.Log.CustomMetric("Editor menu");
			}
			if(credits.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
				manager.StartTransition(manager.gameObject.GetComponent<CreditsMenu>());
				Playtomic.Log.CustomMetric("Credits menu");
			}
			if(facebook.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
				Playtomic.Log.CustomMetric("Clicked on Facebook button");
				Application.OpenURL("https://www.facebook.com/pages/Example-Studio/000000000000000");
			}
			if(twitter.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
				Playtomic.Log.CustomMetric("Clicked on Twitter button");
				Application.OpenURL("https://twitter.com/ExampleStudio");
			}
			// On the title screen the back button quits the application.
			if(back.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
				Application.Quit();
			}
			if(music.MouseTouch(GetPositionFromMouse(Input.mousePosition, menuItemDepth))) {
				// Music and sound flags always flip together, so one button covers both; each
				// stored toggle is preceded by a MuteUnmute call.
				if(GlobalData.MusicEnabled) {
					GlobalData.MusicEnabled = false;
					GlobalData.SoundEnabled = false;
					music.Highlight(true);
				} else {
					GlobalData.MusicEnabled = true;
					GlobalData.SoundEnabled = true;
					music.Highlight(false);
				}
				AudioManager.Instance.MuteUnmute();
				HandleData.ToggleMusic();
				AudioManager.Instance.MuteUnmute();
				HandleData.ToggleSound();
			}
			
			base.Update();
		}
	}
	
	/* Update the text of the SharedLevel-Background */
	public void UpdateNumShared(string numShared) {
		// Looks the text up by its name; the value replaces the ??? placeholder.
		UpdateText("NUM_SHARED", numShared);
	}
	
	public override void Enable() {
		// Assets are rebuilt on every Enable, then the score text is refreshed and shared-level
		// stats are updated.
		InitAssets();
		UpdateScore();
		if(GlobalData.AdsEnabled)
		   GameManager.Instance.AdvertSystem.ShowBanner();
		HandleData.UpdateSharedStats();
		enabled = true;
	}

	public override void Disable() {
		// Hides the banner that Enable showed before the screen's objects are destroyed.
		if(GlobalData.AdsEnabled)
			GameManager.Instance.AdvertSystem.HideBanner();
		DestroyAssets(startMenu);
		enabled = false;
	}
}
