/*
 * Drives screen changes for the whole game as a singleton. Start loads shared data, builds every
 * menu and popup as components, then shows the splash screen. StartTransition asks for a change
 * and turns input off. Each Update then steps a six-state machine (0–5): it covers the screen with
 * a cutoff-shader quad, shows a level name, swaps the current menu and popup while covered, then
 * uncovers and turns input back on. Menus are identified by type-name strings, which this class
 * and the input system compare with literals such as "InGameMenu". Screen positions come from
 * cached camera bounds, which UpdateScreen must refresh after every camera move.
 */
using System;
using UnityEngine;

	public class MenuManager : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Start, so Instance stays null until this component's Start has run.
		/// </summary>
		private static MenuManager instance = null;
		public static MenuManager Instance { get { return instance; } }
		
		private Menu currentMenu;
		private Menu currentPopup;
		
		private Menu transitionMenu;
		private GameObject transitionQuad;
		private Texture2D coverTexture;
		private Texture2D uncoverTexture;
		/// <summary>
		/// Drives the shader cutoff during both the cover and uncover phases; it starts out preset
		/// to its limit.
		/// </summary>
		private Timer transitionTimer;
		/// <summary>
		/// Sets how long the level name stays before the menu swap; destinations without a name
		/// preset it to its limit so no wait is added.
		/// </summary>
		private Timer levelNameTimer;
		
		private string currentMenuName = string.Empty;
		private string currentPopupName = string.Empty;
		/// <summary>
		/// Written by the CurrentMenu setter, and also directly by UpdateTransition when an in-game
		/// menu replaces itself, and through the public setter.
		/// </summary>
		private string previousMenuName = string.Empty;
		private string previousPopupName = string.Empty;
		private string transitionMenuName = string.Empty;
		
		private Material transitionMaterial;
		
		private GUITextQuad levelNameQuad;
		private bool fadeInLevelName;
		private bool fadeOutLevelName;
		private string levelName = string.Empty;
		
		private Vector2 bannerQuadResolution;
		private Vector3 bannerQuadSize;
		private Vector2 platformResolution;
		private GameObject bannerQuad;
		private Material bannerMaterial;
		
		/// <summary>
		/// Transition stage: 0 requested, 1 covering, 2 waiting and swapping, 3 and 4 uncovering, 5
		/// idle. Starting at 4 makes the first Updates run the finishing stage, so launch goes
		/// through StopTransition and TriggerMusic like any other transition.
		/// </summary>
		private int transitionState = 4;
		
		private Vector2 topLeft;
		private Vector2 screenSize;
		
		private GameObject menuHolder;
		private GameObject popupHolder;
		
		/// <summary>
		/// Stages 1 to 4 count as transitioning; 0 (requested but not yet stepped) and 5 (idle) do
		/// not.
		/// </summary>
		public bool IsTransitioning { get { return transitionState != 0 && transitionState != 5; } }
		
		public GameObject MenuHolder { get { return menuHolder; } }
		public GameObject PopupHolder { get { return popupHolder; } }
		
		public string CurrentMenuName { get { return currentMenuName; } }
		public string CurrentPopupName { get { return currentPopupName; } }
		public string PreviousMenuName { get { return previousMenuName; } set { previousMenuName = value; } }
		public string PreviousPopupName { get { return previousPopupName; } }
		
		/// <summary>
		/// Setting records the old name as previous. The old menu is disabled only when the new one
		/// has a different type name, and unused assets are unloaded whenever an old menu existed.
		/// Example: MainMenu to InGameMenu disables MainMenu, while assigning InGameMenu over
		/// InGameMenu leaves it enabled. Assigning null disables nothing and clears the name.
		/// </summary>
		public Menu CurrentMenu
		{
			get { return currentMenu; }
			set
			{
				previousMenuName = currentMenuName;
				if (currentMenu != null)
				{
					if (value != null)
					{
						if (value.GetType().ToString() != previousMenuName)
							currentMenu.Disable();
					}
					
					// A full collection before UnloadUnusedAssets lets assets held only by dropped
					// references be freed; this runs on every menu change, including each InitMenu
					// at startup.
					System.GC.Collect();
					Resources.UnloadUnusedAssets();
				}
				
				currentMenu = value;
				
				if (currentMenu != null) currentMenuName = value.GetType().ToString();
				else currentMenuName = string.Empty;
			}
		}
		/// <summary>
		/// Unlike CurrentMenu, the old popup is always disabled, even when the same popup is
		/// assigned again, and no assets are unloaded.
		/// </summary>
		public Menu CurrentPopup
		{
			get { return currentPopup; }
			set
			{	
				previousPopupName = currentPopupName;
				if (currentPopup != null)
				{
					currentPopup.Disable();
				}
				
				currentPopup = value;
				
				if (currentPopup != null) currentPopupName = value.GetType().ToString();
				else currentPopupName = string.Empty;
			}
		}
		
		// Use this for initialization
		private void Start()
		{
			instance = this;
			
			// Resources, fonts, saved data and trophies are set up before the transition quad and
			// the menus are created.
			GUIItem.LoadResources();
			LevelData.LoadResources();
			LevelData.LoadTextAssets();
			FontHandler.LoadFonts();
			HandleData.Init();
			TrophyData.InitTrophies();
			Database.Instance.SetUsername();
			
			GameManager.Instance.FacebookSystem.Init();
			
			InitTransition();
			
			// The Levels and LevelInfo directories are registered with HandleData before any menu
			// is initialised.
			HandleData.AddDirectory("Levels");
			HandleData.AddDirectory("LevelInfo");
		
			// create menu and popup holders
			menuHolder = new GameObject("MenuHolder");
			popupHolder = new GameObject("PopupHolder");
			
			// InitMenus makes each menu and popup current in turn, so afterwards the last ones
			// registered are current.
			InitMenus();
			
			SetCamera();
			
			// Clearing the popup disables TestCompletePopup, the last popup InitMenus registered.
			CurrentPopup = null;
			
			// The previous menu here is InGameMenu, the last one InitMenus registered; its type
			// differs from SplashMenu, so the setter disables it before the splash is enabled.
			CurrentMenu = GetComponent<SplashMenu>();
			currentMenu.Enable();
		}
		
		/// <summary>
		/// Each InitMenu or InitPopup call makes its menu current, so the setter disables the one
		/// registered just before it.
		/// </summary>
		private void InitMenus()
		{
			//
			// create all of the menus and popups:
			//
			// to create a new menu, import your .cs file, call InitMenu and include
			// a call to AddComponent to add your menu
			// 
			
			// Splash Screen
			InitMenu(gameObject.AddComponent<SplashMenu>());
			
			// Main Menu
			InitMenu(gameObject.AddComponent<MainMenu>());
			
			// Shared Levels Menu
			InitMenu(gameObject.AddComponent<SharedLevelsMenu>());
			
			// Gift Menu
			InitMenu(gameObject.AddComponent<GiftMenu>());
			
			// User Levels Menu
			InitMenu(gameObject.AddComponent<UserLevelsMenu>());
			
			// Level Selection Menu
			InitMenu(gameObject.AddComponent<LevelSelectMenu>());
			
			// Credits Menu
			InitMenu(gameObject.AddComponent<CreditsMenu>());
			
			// Code Activation Popup
			InitPopup(gameObject.AddComponent<CodePopup>());
			
			// Level Templates Popup
			InitPopup(gameObject.AddComponent<LevelTemplatePopup>());
			
			// Level Editor Menu
			LevelEditorManager.Instance.Init(false);
			// Unlike the others, the editor menu is taken from LevelEditorManager's own GameObject
			// after its Init, so GetComponent on this object does not return it.
			InitMenu(LevelEditorManager.Instance.gameObject.GetComponent<LevelEditorMenu>());
			
			// Save Popup
			InitPopup(gameObject.AddComponent<SavePopup>());
			
			// In-Game Menu
			GameManager.Instance.Init(false);
			// GameManager.Init(false) runs before the in-game menu is registered; stage 2 of the
			// transition calls Init(true) when entering a level.
			InitMenu(gameObject.AddComponent<InGameMenu>());
			
			// Pause Popup
			InitPopup(gameObject.AddComponent<PausePopup>());
			
			// Level Complete Popup
			InitPopup(gameObject.AddComponent<LevelCompletePopup>());
			
			// Moves the camera to the popup position, so every popup registered after this runs
			// Init with that camera; Start restores the game camera with SetCamera once InitMenus
			// returns.
			SetPopupCamera();
			
			// User Name Popup
			InitPopup(gameObject.AddComponent<UserNamePopup>());
			
			// Error Popup
			InitPopup(gameObject.AddComponent<ErrorPopup>());
			
			// Waiting Popup
			InitPopup(gameObject.AddComponent<WaitingPopup>());
			
			// Message Popup
			InitPopup(gameObject.AddComponent<MessagePopup>());
			
			// Publish Popup
			InitPopup(gameObject.AddComponent<PublishPopup>());
			
			// Rate Tag Popup
			InitPopup(gameObject.AddComponent<RateTagPopup>());
			
			//Test Complete Popup
			InitPopup(gameObject.AddComponent<TestCompletePopup>());
		}
		
		/// <summary>
		/// CurrentMenu is assigned first so the previous menu is disabled before the new one runs
		/// Init with this manager.
		/// </summary>
		private void InitMenu(Menu _menu)
		{
			CurrentMenu = _menu;
			
			currentMenu.Init(this);
		}
		
		private void InitPopup(Menu _popup)
		{
			CurrentPopup = _popup;
			
			CurrentPopup.Init(this);
		}
		
		/// <summary>
		/// Creates the cover quad, its two fade textures, both timers and the level-name text.
		/// </summary>
		private void InitTransition()
		{
			// create quad
			transitionQuad = (GameObject) Instantiate(LevelData.QuadPrefab);
			transitionQuad.name = "screen transition";
			
			transitionQuad.transform.eulerAngles = new Vector3(0f, 180f, 0f);
			
			// Bounds must be cached first because SetPositionMiddle reads topLeft and screenSize.
			UpdateScreen();
			
		    // Centred at z -8, two units from the camera at -10, and scaled to aspect×25 by 25
		    // units, far beyond the 5-unit visible height that orthographic size 2.5 gives.
		    transitionQuad.transform.position = SetPositionMiddle(0.5f, 0.5f, -8f, 
				 													  (Camera.main.aspect * 25f), 25f, 
				 													  transitionQuad);
			
			// load textures
			coverTexture = (Texture2D) Resources.Load("Textures/Effects/sketchfade");
			uncoverTexture = (Texture2D) Resources.Load("Textures/Effects/sketchfade_invert");
			
			// load cutoff shader
			transitionQuad.renderer.material = (Material) Resources.Load("Materials/transition");
			transitionMaterial = transitionQuad.renderer.material;
			transitionMaterial.mainTexture = coverTexture;
			// A cutoff of 1 is the resting value, which StopTransition restores after each
			// transition.
			transitionMaterial.SetFloat("_Cutoff", 1f);
			
			transitionTimer = new Timer(GlobalData.TRANSITION_TIME);
			transitionTimer.Initialize();
			// Both timers start out preset to their limits rather than at zero.
			transitionTimer.SetTime(GlobalData.TRANSITION_TIME);
			
			levelNameTimer = new Timer(GlobalData.LEVEL_NAME_TIME);
			levelNameTimer.Initialize();
			levelNameTimer.SetTime(GlobalData.LEVEL_NAME_TIME);
			
			// Placed at screen centre at the same depth as the cover quad; passing null means no
			// object is rescaled.
			levelNameQuad = new GUITextQuad("LevelName", string.Empty, 
											SetPositionMiddle(0.5f, 0.5f, -8f, 1f, 1f, null), GlobalData.Scale(46), GUIItem.TextPrefab, Color.white);
		}
		
		private void Update()
		{
			UpdateTransition();
			
			// Fade-in takes priority over fade-out, and alpha moves 0.1 per frame. Fade-in stops
			// once alpha reads exactly 1; fade-out stops at exactly 0 and hides the quad.
			if (fadeInLevelName)
			{
				if (levelNameQuad.GetAlpha() < 1f) levelNameQuad.SetAlpha(levelNameQuad.GetAlpha() + 0.1f);
				if (levelNameQuad.GetAlpha() == 1f) fadeInLevelName = false;
			}
			else if (fadeOutLevelName)
			{
				if (levelNameQuad.GetAlpha() > 0f) levelNameQuad.SetAlpha(levelNameQuad.GetAlpha() - 0.1f);
				if (levelNameQuad.GetAlpha() == 0f) 
				{
					fadeOutLevelName = false;
					levelNameQuad.Disable();
				}
			}
		}
		
		// Advert Stuff Methods
		public bool IsTempBannerVisible()
		{
			return false;
		}
		
		public void ShowTempBanner()
		{
		}
		
		public void HideTempBanner()
		{
		}
		
		// Transition Methods
		public void StartTransition(Menu _transitionMenu)
		{
			// Pass null to request the editor publish toggle handled in stage 2. Stage 0 is picked
			// up by the next UpdateTransition, which resets the timer again. Input stays off until
			// StopTransition, and tracks chosen by destination name fade out; heading to MainMenu,
			// for example, fades both in-game tracks and the editor track.
			transitionState = 0;
			
			transitionTimer.Reset();
			transitionTimer.SetStart(true);

			transitionMenu = _transitionMenu;
			
			if (transitionMenu != null)
			{
				transitionMenuName = transitionMenu.GetType().ToString();
			}
			else transitionMenuName = string.Empty;
			
			GameManager.Instance.InputSystem.InputEnabled = false;
			
			if (transitionMenuName == "InGameMenu")
			{
				AudioManager.Instance.FadeSoundOut("MusicEditor");
				AudioManager.Instance.FadeSoundOut("MusicMenu");
			}
			
			if (transitionMenuName == "LevelEditorMenu")
			{
				AudioManager.Instance.FadeSoundOut("MusicMenu");
				AudioManager.Instance.FadeSoundOut("MusicIngame1");
				AudioManager.Instance.FadeSoundOut("MusicIngame2");
			}
			
			if (transitionMenuName == "MainMenu")
			{
				AudioManager.Instance.FadeSoundOut("MusicIngame1");
				AudioManager.Instance.FadeSoundOut("MusicIngame2");
				AudioManager.Instance.FadeSoundOut("MusicEditor");
			}
			
			if (transitionMenuName == "UserLevelsMenu")
			{
				AudioManager.Instance.FadeSoundOut("MusicEditor");
			}
		}
		private void UpdateTransition()
		{
			switch (transitionState)
			{
				// Cover starts with the fade texture at cutoff 1. Bounds are recomputed because
				// the camera may have moved since the last transition, for example to the popup
				// position.
				case 0:
				// reset transition timer, set fade-in texture
				transitionTimer.Reset();
				transitionTimer.SetStart(true);
				transitionMaterial.mainTexture = coverTexture;
				transitionMaterial.SetFloat("_Cutoff", 1f - transitionTimer.GetPercentage());
				
				// update transition quad
				UpdateScreen();
				
				transitionQuad.transform.position = SetPositionMiddle(0.5f, 0.5f, -8f, 
					 												 (Camera.main.aspect * 25f), 25f, transitionQuad);
				
				// update banner pos
				if (bannerQuad != null)
				{
					bannerQuad.transform.position = SetPositionMiddle(0.5f, bannerQuadSize.z, -7f, 
					 							  bannerQuadSize.x, bannerQuadSize.y, bannerQuad);
				}
				
				transitionState++;
				break;
				
				case 1:
				// Cutoff falls from 1 to 0 as the timer runs; at 40% elapsed it is 0.6.
				transitionMaterial.SetFloat("_Cutoff", 1f - transitionTimer.GetPercentage());
				
				// Once the cover is complete, the level name for the destination is chosen while
				// the screen is hidden.
				if (transitionTimer.ExceedsLimit(true))
				{
					transitionMaterial.SetFloat("_Cutoff", 0f);
					
					transitionState++;
					
					// play custom event, update level name quad
                    Playtomic.Log.Play();
					
					if (transitionMenu != null)
					{
						// level
						if (transitionMenuName == "InGameMenu")
						{
							if (GlobalData.AdsEnabled) GameManager.Instance.AdvertSystem.LoadInterstitial();
							levelNameTimer.Reset();
							
							if (LevelData.CurrentLevel != -1)
							{
								// CurrentLevel is zero-based, so index 4 shows as "Level 5" above
								// its quoted name from LevelNames.
								levelName = "Level " + (LevelData.CurrentLevel + 1) + "\n'" + LevelData.LevelNames[LevelData.CurrentLevel] + "'";
							}
							else if (LevelData.CurrentServerLevel != null)
							{
								// Server levels show their quoted name, with "by" and the UserID
								// on a second line.
								levelName = "'" + LevelData.CurrentServerLevel.LevelName + "'\nby " + LevelData.CurrentServerLevel.UserID;
							}
							else
							{
								levelName = string.Empty;
								levelNameQuad.UpdateText(string.Empty);
								levelNameQuad.Disable();
								
								levelNameTimer.SetTime(GlobalData.LEVEL_NAME_TIME);
			
								fadeInLevelName = false;
								fadeOutLevelName = false;
							}
							
							// A level without a name keeps its name quad hidden.
							if (levelName != string.Empty)
							{
								levelNameQuad.UpdateText(levelName, SetPositionMiddle(0.5f, 0.5f, -8f, 1f, 1f, null));
								levelNameQuad.Enable();
								
								fadeInLevelName = true;
								fadeOutLevelName = false;
							}
						}
						// level select
						else if (transitionMenuName == "LevelSelectMenu")
						{
							// Level select shows "Loading..." for the full level-name time, and
							// stage 2 never fades it out early.
							levelNameTimer.Reset();
							GameManager.Instance.AdvertSystem.HideBanner();
							levelName = "Loading...";
							levelNameQuad.UpdateText(levelName, SetPositionMiddle(0.5f, 0.5f, -8f, 1f, 1f, null));
							levelNameQuad.Enable();
							
							fadeInLevelName = true;
							fadeOutLevelName = false;
						}
						else
						{
							levelName = string.Empty;
							levelNameQuad.UpdateText(string.Empty);
							levelNameQuad.Disable();
							
							// Preset to its limit so stage 2 waits only for audio fades, not for a
							// name display.
							levelNameTimer.SetTime(GlobalData.LEVEL_NAME_TIME);
			
							fadeInLevelName = false;
							fadeOutLevelName = false;
						}
					}
					else
					{
						levelName = string.Empty;
						levelNameQuad.UpdateText(string.Empty);
						levelNameQuad.Disable();
						
						levelNameTimer.SetTime(GlobalData.LEVEL_NAME_TIME);
					}
					
					levelNameTimer.SetStart(true);

				}
				
				break;
				
				case 2:
				// The swap waits until the name time has passed and no audio fade is running, so
				// the music fades started by StartTransition finish while the screen is covered.
				if (levelNameTimer.ExceedsLimit(true) && !AudioManager.Instance.IsFading)
				{
					levelNameTimer.SetStart(false);
					
					fadeOutLevelName = true;
				
					// disable current popup, set game camera
					CurrentPopup = null;
					SetCamera();
					
					if (transitionMenuName == "InGameMenu")
					{
						// Entering a level reinitialises the game with Init(true) before the
						// in-game menu is made current.
						GameManager.Instance.Init(true);
					}
					
					// set and enable new transition menu
					if (transitionMenu != null)
					{	
						CurrentMenu = transitionMenu;
						
						// Going from InGameMenu to InGameMenu (a replay) keeps the menu enabled,
						// zeroes its click display and records LevelSelectMenu as previous.
						// InputSystem checks that name before updating the click count.
						if (previousMenuName == "InGameMenu" && currentMenuName == "InGameMenu")
						{
							((InGameMenu) currentMenu).UpdateClickCount(0);
							previousMenuName = "LevelSelectMenu";
						}
						else CurrentMenu.Enable();
					}
					
					// start level / level template in Editor
					if (transitionMenuName == "LevelEditorMenu") 
					{
						// A CurrentTemplate of -1 calls StartLevel; any other value calls
						// StartTemplate.
						if (LevelData.CurrentTemplate != -1)
						{
							GetComponent<UserLevelsMenu>().StartTemplate();
						}
						else // current level
						{
							GetComponent<UserLevelsMenu>().StartLevel();
						}
					}
					else if (transitionMenuName == string.Empty && GameManager.Instance.LevelSystem.EditorMode)
					{
						// A null-destination transition in editor mode toggles publish mode;
						// CurrentMenu must then be a LevelEditorMenu or the cast throws.
						if (!((LevelEditorMenu) CurrentMenu).PublishMode) ((LevelEditorMenu) CurrentMenu).ActivatePublishMode();
						else ((LevelEditorMenu) CurrentMenu).BackToLevelEditor();
					}
					
					// update transition quad
					UpdateScreen();
					transitionQuad.transform.position = SetPositionMiddle(0.5f, 0.5f, -8f, 
						 												 (Camera.main.aspect * 25f), 25f, transitionQuad);
				
					// update banner pos
					if (bannerQuad != null)
					{
						bannerQuad.transform.position = SetPositionMiddle(0.5f, bannerQuadSize.z, -7f, 
					 							  bannerQuadSize.x, bannerQuadSize.y, bannerQuad);
					}
					
					transitionState++;
					
					// The name is re-centred for the restored camera while it fades out.
					levelNameQuad.UpdateText(levelName, SetPositionMiddle(0.5f, 0.5f, -8f, 1f, 1f, null));
				}
				else if (transitionMenuName != "LevelSelectMenu" && 
						 levelNameTimer.GetTime() > GlobalData.LEVEL_NAME_TIME - 0.4f && 
						 !fadeOutLevelName && levelNameQuad.TextQuad.activeInHierarchy && levelNameQuad.GetAlpha() == 1f) 
				{
					// Before the swap, a shown name starts fading once the timer is within 0.4 of
					// LEVEL_NAME_TIME. This happens only after the name has fully faded in, and
					// never for level select.
					fadeOutLevelName = true;
				}
				
				break;
				
				case 3:
				// start transition between old menu and new menu
				transitionTimer.Reset();
				transitionTimer.SetStart(true);
				// Uncover uses the inverted texture, with cutoff rising from 0 to 1 over the
				// timer.
				transitionMaterial.mainTexture = uncoverTexture;
				transitionMaterial.SetFloat("_Cutoff", transitionTimer.GetPercentage());
				
				transitionState++;
				
				break;
				
				case 4:
				// finish transition
				if (transitionMaterial != null) 
				{
					transitionMaterial.SetFloat("_Cutoff", transitionTimer.GetPercentage());
					
					if (transitionTimer.ExceedsLimit(true))
					{
						// Stage 5 is idle; nothing runs until StartTransition sets 0 again.
						transitionState++;
						StopTransition();
						GameManager.Instance.TriggerMusic();
					}
				}
				break;
			}
		}
		
		/// <summary>
		/// Puts the cutoff back to its resting 1, stops the timer and turns back on the input that
		/// StartTransition disabled.
		/// </summary>
		private void StopTransition()
		{
			transitionMaterial.SetFloat("_Cutoff", 1f);
			transitionTimer.SetStart(false);
			
			GameManager.Instance.InputSystem.InputEnabled = true;
		}
		
		// Camera Methods
		public void SetCamera()
		{
			// Game camera: origin at z -10 with orthographic size 2.5, a view 5 units tall.
			Camera.main.transform.position = new Vector3(0f, 0f, -10f);
			Camera.main.orthographicSize = 2.5f;
		}
		/// <summary>
		/// Shifts x to WIDTH/2 − WIDTH/(2·COLUMNS) and y to the negative of the matching row value;
		/// WIDTH 10 and COLUMNS 5, for example, give x = 5 − 1 = 4. The size stays 2.5, so only the
		/// position changes.
		/// </summary>
		public void SetPopupCamera()
		{
			Camera.main.transform.position = new Vector3(GlobalData.WIDTH * 0.5f - GlobalData.WIDTH / (GlobalData.COLUMNS * 2), 
								-(GlobalData.HEIGHT * 0.5f - GlobalData.HEIGHT / (GlobalData.ROWS * 2)), 
								-10f);
			Camera.main.orthographicSize = 2.5f;
		}
		
		// User Interface Methods
		private Vector3 SetPositionMiddle(float x, float y, float z, float width, float height, GameObject obj)
		{
			// x and y are fractions of the visible area measured from its top-left corner, so 0.5,
			// 0.5 is the screen centre; when obj is given it is also rescaled to width by height.
			if (obj != null) 
			{
				obj.transform.localScale = new Vector3(width, height, 1f);
			}
			
			return new Vector3(topLeft.x + screenSize.x * x, topLeft.y + screenSize.y * y, z);
		}
		/// <summary>
		/// Caches the camera's visible bounds from GlobalData; call it after any camera move and
		/// before positioning with SetPositionMiddle or GetPosition.
		/// </summary>
		private void UpdateScreen()
		{
			topLeft = GlobalData.TopLeft(Camera.main.orthographicSize, 
																	Camera.main.transform.position.x, 
																	Camera.main.transform.position.y);
			screenSize = GlobalData.ScreenSize(Camera.main.orthographicSize, 
																	Camera.main.transform.position.x, 
																	Camera.main.transform.position.y);
		}
		
		// Util Methods
		private Vector3 GetPositionFromMouse(Vector2 mousePosition, float z)
		{
			// Mouse y counts up from the bottom, so it is flipped into a top-down fraction; pixel
			// (0, Screen.height) maps to topLeft.
			return GetPosition(mousePosition.x / Screen.width, (Screen.height - mousePosition.y) / Screen.height, z);
		}
		private Vector3 GetPosition(float x, float y, float z)
		{
			// Same mapping as SetPositionMiddle, without rescaling anything.
			return new Vector3(topLeft.x + screenSize.x * x, topLeft.y + screenSize.y * y, z);
		}
	}
