using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the game's state and systems. Lives on the "GameManager" object with TimerSystem,
/// InputSystem, AudioManager, Database and the platform systems, which it hands out. Keeps the
/// balls and the pool of lines they draw, and ends a level once every ring is collected: after
/// PopupTimer, TestCompletePopup in the editor's test play, RateTagPopup for a shared level
/// (UserNamePopup first while the player has no name; a level rated before goes straight back to
/// the shared levels), LevelCompletePopup otherwise.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum GameState
	{
		MENU,
		INGAME,
		PAUSE,
		GAMEOVER,
		EDITOR
	}
	
	/// <summary>
	/// Time between the last ring and the popup.
	/// </summary>
	const float POPUP_TIME = 1.2f;
	const int START_LINES = 4;
	
	static GameManager instance = null;
	public static GameManager Instance { get { return instance; } }
	
	// Systems
	FacebookSystem facebookSystem;
	InputSystem inputSystem;
	AdvertSystem advertSystem;
	InAppPurchaseSystem inAppPurchaseSystem;
	LevelSystem levelSystem;
	ThumbnailSystem thumbnailSystem;
	ParticlePoolSystem particlePoolSystem;
	Timer popupTimer;
	
	GameState currentGameState = GameState.MENU;
	GameState previousGameState = GameState.MENU;
	
	List<GameObject> ballObjects = new List<GameObject>();
	List<GameObject> lineObjects = new List<GameObject>();
	GameObject lineHolder;
	
	bool levelStarted;
	int deaths;
	int ingameMusic;
	
	// Some sibling components are added after this one, so all four are looked up on first use.
	public FacebookSystem FacebookSystem { get { if(facebookSystem == null) facebookSystem = GetComponent<FacebookSystem>(); return facebookSystem; } }
	public InputSystem InputSystem { get { if(inputSystem == null) inputSystem = GetComponent<InputSystem>(); return inputSystem; } }
	public AdvertSystem AdvertSystem { get { if(advertSystem == null) advertSystem = GetComponent<AdvertSystem>(); return advertSystem; } }
	public InAppPurchaseSystem InAppPurchaseSystem { get { if(inAppPurchaseSystem == null) inAppPurchaseSystem = GetComponent<InAppPurchaseSystem>(); return inAppPurchaseSystem; } }
	public LevelSystem LevelSystem { get { return levelSystem; } }
	public ThumbnailSystem ThumbnailSystem { get { return thumbnailSystem; } }
	public ParticlePoolSystem ParticlePoolSystem { get { return particlePoolSystem; } }
	/// <summary>
	/// Runs from the level's end until its popup opens.
	/// </summary>
	public Timer PopupTimer { get { return popupTimer; } }
	
	/// <summary>
	/// Setting it remembers the state before, so a pause can return to GAMEOVER. PausePopup was
	/// built for the menu camera (MenuManager.InitMenus registers it before SetPopupCamera), so a
	/// pause moves the camera there and going on with the level moves it back to the board.
	/// </summary>
	public GameState CurrentGameState
	{
		get { return currentGameState; }
		set
		{
			if(value == GameState.PAUSE && currentGameState != GameState.PAUSE)
			{
				MenuManager.Instance.SetCamera();
			}
			else if(currentGameState == GameState.PAUSE && (value == GameState.INGAME || value == GameState.GAMEOVER))
			{
				MenuManager.Instance.SetPopupCamera();
			}
			previousGameState = currentGameState;
			currentGameState = value;
		}
	}
	public GameState PreviousGameState { get { return previousGameState; } }
	
	/// <summary>
	/// Every ball, active ones first (kept so at the end of each frame).
	/// </summary>
	public List<GameObject> BallObjects { get { return ballObjects; } }
	public List<GameObject> LineObjects { get { return lineObjects; } }
	
	/// <summary>
	/// Balls still in play: not disabled and not about to be.
	/// </summary>
	public int ActiveBallObjects
	{
		get
		{
			int count = 0;
			foreach(GameObject ball in ballObjects)
			{
				if(ball != null && ball.activeInHierarchy && !levelSystem.IsDisabling(ball))
				{
					count++;
				}
			}
			return count;
		}
	}
	
	/// <summary>
	/// False from the level's start until the first release; balls wait till then.
	/// </summary>
	public bool LevelStarted { get { return levelStarted; } set { levelStarted = value; } }
	/// <summary>
	/// Ball deaths in this level, over every try. Balls slow down past
	/// GlobalData.MAX_DEATHS_BEFORE_SLOWDOWN.
	/// </summary>
	public int Deaths { get { return deaths; } set { deaths = value; } }
	
	void Awake()
	{
		instance = this;
		
		levelSystem = new LevelSystem();
		thumbnailSystem = new ThumbnailSystem();
		particlePoolSystem = new ParticlePoolSystem();
		lineHolder = new GameObject("Lines");
		
		popupTimer = new Timer(POPUP_TIME);
		popupTimer.Initialize();
		popupTimer.SetStart(false);
	}
	
	/// <summary>
	/// Init(false) at start-up readies the line pool; Init(true) starts the level in LevelData's
	/// layers with the popup camera.
	/// </summary>
	public void Init(bool startLevel)
	{
		while(lineObjects.Count < START_LINES)
		{
			CreateLine();
		}
		
		popupTimer.SetStart(false);
		popupTimer.Reset();
		levelStarted = false;
		deaths = 0;
		LevelData.ClickCount = 0;
		
		if(startLevel)
		{
			MenuManager.Instance.SetPopupCamera();
			levelSystem.BuildLevel(false);
			CurrentGameState = GameState.INGAME;
			
			// A shared level rated before skips the rating at its end.
			if(LevelData.CurrentServerLevel != null && HandleData.UserName != string.Empty)
			{
				WWWForm form = new WWWForm();
				form.AddField("user_id", HandleData.UserName);
				form.AddField("level_id", LevelData.CurrentServerLevel.LevelID);
				Database.Instance.GetRatedLevel(form);
			}
		}
		else
		{
			CurrentGameState = GameState.MENU;
		}
	}
	
	/// <summary>
	/// Music for the menu just reached: in-game tracks take turns per level, the editor has its
	/// own, every other menu the menu music. A track already playing goes on.
	/// </summary>
	public void TriggerMusic()
	{
		switch(MenuManager.Instance.CurrentMenuName)
		{
		case "InGameMenu":
			if(!AudioManager.Instance.SoundIsPlaying("MusicIngame1") && !AudioManager.Instance.SoundIsPlaying("MusicIngame2"))
			{
				ingameMusic = ingameMusic % 2 + 1;
				AudioManager.Instance.PlaySound("MusicIngame" + ingameMusic);
			}
			break;
			
		case "LevelEditorMenu":
			if(!AudioManager.Instance.SoundIsPlaying("MusicEditor"))
			{
				AudioManager.Instance.PlaySound("MusicEditor");
			}
			break;
			
		default:
			if(!AudioManager.Instance.SoundIsPlaying("MusicMenu"))
			{
				AudioManager.Instance.PlaySound("MusicMenu");
			}
			break;
		}
	}
	
	void LateUpdate()
	{
		levelSystem.Update();
		SortBalls();
		
		if(currentGameState == GameState.INGAME && levelStarted && levelSystem.LevelComplete)
		{
			// The balls stop and input rests until the popup.
			CurrentGameState = GameState.MENU;
			AudioManager.Instance.StopSound("BallDrawLine");
			popupTimer.Reset();
			popupTimer.SetStart(true);
		}
		
		if(popupTimer.GetStart() && popupTimer.ExceedsLimit(false))
		{
			popupTimer.SetStart(false);
			popupTimer.Reset();
			ShowLevelEndPopup();
		}
	}
	
	void ShowLevelEndPopup()
	{
		MenuManager manager = MenuManager.Instance;
		LevelData.UpdateTempThumb();
		
		if(levelSystem.EditorMode)
		{
			OpenPopup(manager.GetComponent<TestCompletePopup>());
		}
		else if(LevelData.CurrentServerLevel != null)
		{
			if(LevelData.CurrentServerLevel.LevelRated)
			{
				manager.StartTransition(manager.GetComponent<SharedLevelsMenu>());
			}
			else if(HandleData.UserName == string.Empty)
			{
				OpenPopup(manager.GetComponent<UserNamePopup>());
			}
			else
			{
				OpenPopup(manager.GetComponent<RateTagPopup>());
			}
		}
		else if(LevelData.CurrentLevel < 0)
		{
			// The player's own published level, opened from UserLevelsMenu: it has no trophies.
			manager.StartTransition(manager.GetComponent<UserLevelsMenu>());
		}
		else
		{
			// Built for the menu camera, like PausePopup; ResetLevel brings the board back.
			manager.SetCamera();
			OpenPopup(manager.GetComponent<LevelCompletePopup>());
		}
	}
	
	void OpenPopup(Menu popup)
	{
		MenuManager.Instance.CurrentPopup = popup;
		popup.Enable();
	}
	
	/// <summary>
	/// Keeps the active balls at the front of BallObjects, where InputSystem looks for them.
	/// </summary>
	void SortBalls()
	{
		ballObjects.RemoveAll(ball => ball == null);
		int active = 0;
		for(int i = 0; i < ballObjects.Count; i++)
		{
			GameObject ball = ballObjects[i];
			if(ball.activeInHierarchy && !levelSystem.IsDisabling(ball))
			{
				if(i != active)
				{
					ballObjects.RemoveAt(i);
					ballObjects.Insert(active, ball);
				}
				active++;
			}
		}
	}
	
	// Lines
	
	/// <summary>
	/// Gives the ball an idle line no ball holds (a new one when the pool has none). The line it
	/// held becomes its PreviousLine.
	/// </summary>
	public void FindFreeLineAndAttach(GameObject ball)
	{
		Line line = null;
		foreach(GameObject lineObject in lineObjects)
		{
			if(lineObject.GetComponent<Line>().IsFree)
			{
				line = lineObject.GetComponent<Line>();
				break;
			}
		}
		if(line == null)
		{
			line = CreateLine();
		}
		
		Ball ballComponent = ball.GetComponent<Ball>();
		if(ballComponent.CurrentLine != null && ballComponent.CurrentLine != line)
		{
			ballComponent.PreviousLine = ballComponent.CurrentLine;
		}
		line.AttachBall(ballComponent);
		ballComponent.CurrentLine = line;
	}
	
	/// <summary>
	/// Takes every line away, fading ones too when includeFading is true (else they finish fading).
	/// Balls keep the lines they hold.
	/// </summary>
	public void ResetAllLines(bool includeFading)
	{
		foreach(GameObject lineObject in lineObjects)
		{
			Line line = lineObject.GetComponent<Line>();
			if(line.IsFading && !includeFading)
			{
				continue;
			}
			line.StopFading();
			line.KillDrawing();
		}
	}
	
	/// <summary>
	/// After a tap or a button: a line crossing a raised UpDown object breaks and fades.
	/// </summary>
	public void CheckLineCollisions()
	{
		foreach(GameObject lineObject in lineObjects)
		{
			Line line = lineObject.GetComponent<Line>();
			if(line.IsFading)
			{
				continue;
			}
			foreach(GameObject obj in levelSystem.UpDownObjects)
			{
				if(obj != null && obj.activeInHierarchy && obj.GetComponent<UpDown>().Up &&
				   line.Covers(obj.transform.position, obj.GetComponent<Entity>().CollisionSize))
				{
					line.KillDrawingAndFade();
					break;
				}
			}
		}
	}
	
	Line CreateLine()
	{
		GameObject lineObject = (GameObject)Instantiate(Resources.Load("Prefabs/Level/Line"));
		lineObject.name = "Line";
		lineObject.transform.parent = lineHolder.transform;
		lineObjects.Add(lineObject);
		return lineObject.GetComponent<Line>();
	}
}
