/*
 * Pause overlay with Continue, Music, Sound and Back to menu buttons, built once in Init and
 * checked each frame by Update when the mouse is released. Continue resumes GAMEOVER if that was
 * the previous game state, otherwise INGAME. The toggles flip global flags, re-mute through
 * AudioManager, save through HandleData and relabel themselves, and quit returns to the previous
 * level menu. Enable refreshes the toggle labels and hides the ad banner; Disable shows it again.
 */
using UnityEngine;


public class PausePopup : Menu {
	
	
	/// <summary>
	/// Button size shared by all four buttons; there is no click-bounds override here.
	/// </summary>
	private int		horizontal = 11, 
					vertical = 2;
	
	private GUIQuad	close, 
					music,
	                sound,
	                quit,
					background;
	
	private GameObject pausePopup;
	
	
	// Initialize the popup menu:
	public override void Init(MenuManager _manager) {
		manager = _manager;
		
		// Create a new empty gameobject and set it as parent of the popup buttons:
		pausePopup = new GameObject(); pausePopup.name = "pausePopup"; pausePopup.transform.parent = manager.PopupHolder.transform;
		
		// Avoid nullreferences by init prefabs and update screen position:
		InitPrefabs();
		// Must precede the buttons, whose offsets below come from screenSize.
		UpdateScreen();
		
		// The buttons stack at -0.3, -0.1, +0.1 and +0.3 of the screen height, close first.
		close = InitButton(pausePopup.transform, close, quadPrefab, new Vector3(0, -screenSize.y * 0.3f, 0), popupItemDepth, horizontal, vertical, 1, 1, true, "CLOSE");
		music = InitButton(pausePopup.transform, music, quadPrefab, new Vector3(0, -screenSize.y * 0.1f, 0), popupItemDepth, horizontal, vertical, 1, 1, true, "MUSIC");
		sound = InitButton(pausePopup.transform, sound, quadPrefab, new Vector3(0, screenSize.y * 0.1f, 0), popupItemDepth, horizontal, vertical, 1, 1, true, "SOUND");
		quit = InitButton(pausePopup.transform, quit, quadPrefab, new Vector3(0, screenSize.y * 0.3f, 0), popupItemDepth, horizontal, vertical, 1, 1, true, "QUIT");
		
		
		// Add a text label to the popup buttons:
		AddText(close.transform.position, "CONTINUE", "Continue", GlobalData.Scale(34), GUIItem.NormalTextColor, close.transform);
		// The initial labels are placeholders; Enable replaces MUSIC and SOUND with their On or
		// Off state.
		AddText(music.transform.position, "MUSIC", "Music", GlobalData.Scale(34), GUIItem.NormalTextColor, music.transform);
		AddText(sound.transform.position, "SOUND", "Sound", GlobalData.Scale(34), GUIItem.NormalTextColor, sound.transform);
		AddText(quit.transform.position, "QUIT", "Back to menu", GlobalData.Scale(34), GUIItem.NormalTextColor, quit.transform);
		
		
		// Create background:
		GUIQuads.Add(background = GUIItem.AddBackgroundSquare(pausePopup, 0));
		SetPositionMiddle(0.5f, 0.5f, 100, 100, background);
		background.Depth = backgroundDepth;
	}
	
	
	// Update the popup menu:
	public override void Update() {
		// Display hover effect on the buttons:
		close.CheckPressed(GetPositionFromMouse(Input.mousePosition, popupItemDepth));
		music.CheckPressed(GetPositionFromMouse(Input.mousePosition, popupItemDepth));
		sound.CheckPressed(GetPositionFromMouse(Input.mousePosition, popupItemDepth));
		quit.CheckPressed(GetPositionFromMouse(Input.mousePosition, popupItemDepth));
		
		// If the player releases the mouse button after clicking on a button, process the command:
		if (Input.GetMouseButtonUp(0)) {
			// Close popup:
			if (close.MouseTouch(GetPositionFromMouse(Input.mousePosition, popupItemDepth))) {
				manager.CurrentPopup = null;
				// Returns to the game-over screen if the pause was opened from it, otherwise
				// resumes play.
				if (GameManager.Instance.PreviousGameState == GameManager.GameState.GAMEOVER) {
					GameManager.Instance.CurrentGameState = GameManager.GameState.GAMEOVER;
				} else {
					GameManager.Instance.CurrentGameState = GameManager.GameState.INGAME;
				}
			}
			if (music.MouseTouch(GetPositionFromMouse(Input.mousePosition, popupItemDepth))) {
				// The flag is flipped first, so MuteUnmute and the label below see the new state.
				GlobalData.MusicEnabled = !GlobalData.MusicEnabled;
				AudioManager.Instance.MuteUnmute();
				HandleData.ToggleMusic();
				
				UpdateText("MUSIC", "Music " + (GlobalData.MusicEnabled ? "On" : "Off"));
			}
			if (sound.MouseTouch(GetPositionFromMouse(Input.mousePosition, popupItemDepth))) {
				GlobalData.SoundEnabled = !GlobalData.SoundEnabled;
				AudioManager.Instance.MuteUnmute();
				HandleData.ToggleSound();
				
				UpdateText("SOUND", "Sound " + (GlobalData.SoundEnabled ? "On" : "Off"));
			}
			if (quit.MouseTouch(GetPositionFromMouse(Input.mousePosition, popupItemDepth))) {
				GameManager.Instance.CurrentGameState = GameManager.GameState.MENU;
				// Only these three previous menus are handled; for any other name only the game
				// state changes to MENU.
				switch (manager.PreviousMenuName) {
				case "SharedLevelsMenu" :
					ToMenu(manager.gameObject.GetComponent<SharedLevelsMenu>());
					break;
				
				case "LevelSelectMenu" :
					ToMenu(manager.gameObject.GetComponent<LevelSelectMenu>());
					break;
				
				case "UserLevelsMenu" :
					ToMenu(manager.gameObject.GetComponent<UserLevelsMenu>());
					break;
				}
				
			}
		}
	}
	
	
	// Enable the menu:
	public override void Enable() {
		// Labels are refreshed on each opening, since the flags can change elsewhere.
		UpdateText("MUSIC", "Music " + (GlobalData.MusicEnabled ? "On" : "Off"));
		UpdateText("SOUND", "Sound " + (GlobalData.SoundEnabled ? "On" : "Off"));
		
		// The banner is hidden while paused and shown again in Disable, but only when ads are
		// enabled.
		if (GlobalData.AdsEnabled) {
			GameManager.Instance.AdvertSystem.HideBanner();
		}
		
		base.Enable();
	}
	
	public override void Disable() {
		if (GlobalData.AdsEnabled) {
			GameManager.Instance.AdvertSystem.ShowBanner();
		}
		
		base.Disable();
	}
}
