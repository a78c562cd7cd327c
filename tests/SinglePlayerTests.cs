using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The single-player game, played as a player would through the host's commands: start, level
/// select, play, level complete, main menu and old saves. The shipped levels: 1 walls, triangles
/// and rings; 2 a rotator, spikes and up/downs that need exactly one tap; 3 a splitter and a
/// breakable block; 4 teleports, a button and linked up/downs; 5 a line drawn by holding.
/// </summary>
public class SinglePlayerTests
{
	/// <summary>
	/// Starts the game (with the given save written first) and waits past the splash screen.
	/// </summary>
	static string Start(string save = null, string data = null, string server = null)
	{
		data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		if (save != null)
		{
			Directory.CreateDirectory(data);
			Application.persistentDataPath = data;
			PlayerPrefs.SetString("SaveData", save);
		}
		TestGame.Start(server, data);
		Run("wait 4");
		return data;
	}
	
	static string Run(params string[] commands)
	{
		string output = TestGame.Run(commands);
		Assert.DoesNotContain("no visible object", output);
		return output;
	}
	
	static string Show() { return GameScene.Show(); }
	
	/// <summary>
	/// From the main menu to the level's board; the levels before it must be unlocked.
	/// </summary>
	static void PlayLevel(int level)
	{
		Run("click StartGame", "wait 3", "click thumbnail " + level, "wait 3");
		Assert.Equal("InGameMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Equal(level, LevelData.CurrentLevel);
	}
	
	static GameObject Ball { get { return GameManager.Instance.BallObjects[0]; } }
	
	static AudioSource Sound(string name)
	{
		return GameManager.Instance.GetComponentsInChildren<AudioSource>().First(source => source.clip.name == name);
	}
	
	static string Captured(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}
	
	const string ALL_UNLOCKED = "LevelsUnlocked|5";
	const string TAP = "click 512 384";
	
	[Fact]
	public void Start_SplashThenMainMenuWithButtonsAndSharedCount()
	{
		LevelServer.Server server = new LevelServer.Server(LevelServer.Server.FreePort());
		server.Start();
		try
		{
			TestGame.Start(server.URL);
			Run("wait 0.2");
			Assert.Equal("SplashMenu", MenuManager.Instance.CurrentMenuName);
			Assert.Contains("Splash", Show());
			Run("wait 4");
			string show = Show();
			Assert.StartsWith("menu: MainMenu  popup:   state: MENU", show);
			foreach (string button in new[] { "StartGame", "Create", "Shared", "Credits", "Facebook", "Twitter", "back", "Music" })
				Assert.Contains(button, show.Substring(show.IndexOf("objects:")));
			// The levels server answers the count of shared levels (none yet).
			Assert.Contains("text NUM_SHARED: 0\n", show);
			Assert.Empty(Engine.Exceptions);
		}
		finally { server.Stop(); }
	}
	
	[Fact]
	public void LevelSelect_PagesArrowsLockedAndUnlockedLevels()
	{
		Start();
		Run("click StartGame", "wait 3");
		string show = Show();
		Assert.StartsWith("menu: LevelSelectMenu", show);
		// Five levels, one unlocked: one thumbnail, four locks, the rest of the page placeholders.
		Assert.Contains("thumbnail, ", show);
		Assert.Contains("lock x4", show);
		Assert.Contains("coming_soon x7", show);
		Assert.DoesNotContain("arrowLeft", show);
		
		// The right arrow goes to the gift page, whose button opens the game's site.
		Run("click arrowRight", "wait 2");
		show = Show();
		Assert.Contains("GIFT_BUTTON", show);
		Assert.Contains("arrowLeft", show);
		Assert.DoesNotContain("arrowRight", show);
		Assert.DoesNotContain("thumbnail", show);
		Assert.Contains("OpenURL: http://www.game-site.example", Captured(() => Run("click GIFT_BUTTON")));
		Run("click arrowLeft", "wait 2");
		show = Show();
		Assert.Contains("thumbnail, ", show);
		Assert.Contains("arrowRight", show);
		Assert.DoesNotContain("GIFT_BUTTON", show);
		
		// A locked level does nothing; the unlocked one starts.
		Run("click lock 0", "wait 3");
		Assert.Equal("LevelSelectMenu", MenuManager.Instance.CurrentMenuName);
		Run("click thumbnail 0", "wait 3");
		Assert.Equal("InGameMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
		Assert.Equal(0, LevelData.CurrentLevel);
		Assert.Contains("Ball", Show());
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void Play_TapsRotateRotatorsMoveUpDownsAndCount()
	{
		Start(ALL_UNLOCKED);
		PlayLevel(1);
		GameObject rotator = GameManager.Instance.LevelSystem.RotatorObjects.Single();
		UpDown[] upDowns = GameManager.Instance.LevelSystem.UpDownObjects.Select(obj => obj.GetComponent<UpDown>()).ToArray();
		Assert.Equal(2, upDowns.Length);
		bool[] wereUp = upDowns.Select(upDown => upDown.Up).ToArray();
		Vector3 ballStart = Ball.transform.position;
		
		// The first release only starts the level.
		Run(TAP, "wait 0.1");
		Assert.Equal(0, LevelData.ClickCount);
		Assert.NotEqual(ballStart, Ball.transform.position);
		Assert.Equal(Entity.Direction.EAST, rotator.GetComponent<Entity>().CurrentDirection);
		
		Run(TAP, "wait 0.2");
		Assert.Equal(Entity.Direction.SOUTH, rotator.GetComponent<Entity>().CurrentDirection);
		Assert.Equal(wereUp.Select(up => !up), upDowns.Select(upDown => upDown.Up));
		Assert.Equal(1, LevelData.ClickCount);
		Assert.Equal(1, HandleData.TotalTaps);
		// Gold allows one tap here: none left before silver.
		Assert.Contains("text TAPS_LEFT: 0\n", Show());
		
		// Turned south and with the wall below sunk, the ball reaches the ring.
		Run("wait 5");
		Assert.Equal("LevelCompletePopup", MenuManager.Instance.CurrentPopupName);
		Assert.Contains("text TAPS: You did it in 1 taps!", Show());
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void Play_HoldingDrawsALineTheBallBouncesOff()
	{
		Start(ALL_UNLOCKED);
		PlayLevel(4);
		// Without a line the ball turns round the triangles and runs into the spikes.
		Run(TAP, "wait 8");
		Assert.Equal(GameManager.GameState.GAMEOVER, GameManager.Instance.CurrentGameState);
		
		// Held at once, the ball draws a line behind it on its way east; it comes down on it,
		// bounces back up round the triangles and west to the ring.
		Run("key R", TAP, "hold 1.2");
		Assert.Contains("Line", Show());
		Assert.Equal(0, LevelData.ClickCount);
		Run("wait 10");
		Assert.Equal("LevelCompletePopup", MenuManager.Instance.CurrentPopupName);
		Assert.Contains("text TAPS: You did it in 0 taps!", Show());
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void Play_EveryObjectTypeActsAsBallSays()
	{
		Start(ALL_UNLOCKED);
		// Walls, triangles and rings.
		PlayLevel(0);
		Run(TAP, "wait 1");
		Assert.Contains("Ring, ", Show());
		Run("wait 5");
		Assert.Equal("LevelCompletePopup", MenuManager.Instance.CurrentPopupName);
		Run("click QUIT", "wait 3", "click back", "wait 3");
		
		// The splitter makes two balls, the breakable block breaks, each ball gets a ring.
		PlayLevel(2);
		Assert.Contains("BreakableBlock", Show());
		Run(TAP, "wait 6");
		Assert.Equal(2, GameManager.Instance.BallObjects.Count);
		string show = Show();
		Assert.DoesNotContain("BreakableBlock", show);
		Assert.Contains("Ball(Clone)", show);
		Assert.Equal("LevelCompletePopup", MenuManager.Instance.CurrentPopupName);
		
		// Teleports carry the ball on; the button sinks the linked wall and raises the linked
		// spikes behind it.
		Run("click NEXT", "wait 3");
		Assert.Equal(3, LevelData.CurrentLevel);
		UpDown[] linked = GameManager.Instance.LevelSystem.UpDownObjects.Select(obj => obj.GetComponent<UpDown>()).ToArray();
		Assert.All(linked, upDown => Assert.True(upDown.Linked));
		bool[] wereUp = linked.Select(upDown => upDown.Up).ToArray();
		Run(TAP, "wait 10");
		Assert.Equal(wereUp.Select(up => !up), linked.Select(upDown => upDown.Up));
		Assert.Equal("LevelCompletePopup", MenuManager.Instance.CurrentPopupName);
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void Play_LastBallsDeathIsGameOverAndRStartsAgain()
	{
		Start(ALL_UNLOCKED);
		PlayLevel(1);
		Vector3 ballStart = Ball.transform.position;
		// Two taps turn the rotator north, into the spikes.
		Run(TAP, TAP, TAP, "wait 5");
		Assert.Equal(GameManager.GameState.GAMEOVER, GameManager.Instance.CurrentGameState);
		Assert.DoesNotContain("Ball", Show());
		Assert.Null(MenuManager.Instance.CurrentPopup);
		
		Run("key R", "wait 0.2");
		Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
		Assert.Contains("Ball", Show());
		Assert.Equal(ballStart, Ball.transform.position);
		Assert.Equal(Entity.Direction.EAST, GameManager.Instance.LevelSystem.RotatorObjects[0].GetComponent<Entity>().CurrentDirection);
		Assert.Equal(0, LevelData.ClickCount);
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void Play_RAndRetryButtonResetTheLevel()
	{
		Start();
		PlayLevel(0);
		Vector3 ballStart = Ball.transform.position;
		foreach (string reset in new[] { "key R", "click retry" })
		{
			Run(TAP, TAP, "wait 1");
			Assert.Contains("Ring, ", Show());
			Assert.Equal(1, LevelData.ClickCount);
			Run(reset, "wait 0.2");
			Assert.Contains("Ring x2", Show());
			Assert.Equal(ballStart, Ball.transform.position);
			Assert.Equal(0, LevelData.ClickCount);
			Assert.False(GameManager.Instance.LevelStarted);
			Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
		}
		// The retry button also puts the taps shown back.
		Assert.Contains("text TAPS_LEFT: 0\n", Show());
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void Play_PausePopupContinuesMutesAndGoesBackToTheMenu()
	{
		Start();
		PlayLevel(0);
		Run(TAP, "wait 0.2", "click pause", "wait 0.5");
		Assert.Equal("PausePopup", MenuManager.Instance.CurrentPopupName);
		Assert.Equal(GameManager.GameState.PAUSE, GameManager.Instance.CurrentGameState);
		Vector3 paused = Ball.transform.position;
		Run("wait 1");
		Assert.Equal(paused, Ball.transform.position);
		Assert.Contains("text MUSIC: Music On", Show());
		
		Run("click MUSIC", "click SOUND");
		string show = Show();
		Assert.Contains("text MUSIC: Music Off", show);
		Assert.Contains("text SOUND: Sound Off", show);
		Assert.True(Sound("MusicIngame1").mute);
		Assert.True(Sound("ButtonPress").mute);
		Assert.Contains("Music|False", PlayerPrefs.GetString("SaveData"));
		Assert.Contains("Sound|False", PlayerPrefs.GetString("SaveData"));
		Run("click MUSIC");
		Assert.Contains("text MUSIC: Music On", Show());
		Assert.False(Sound("MusicIngame1").mute);
		
		Run("click CLOSE", "wait 0.5");
		Assert.Null(MenuManager.Instance.CurrentPopup);
		Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
		Assert.NotEqual(paused, Ball.transform.position);
		
		Run("click pause", "wait 0.5", "click QUIT", "wait 3");
		Assert.Equal("LevelSelectMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Null(MenuManager.Instance.CurrentPopup);
		Assert.Equal(GameManager.GameState.MENU, GameManager.Instance.CurrentGameState);
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void LevelComplete_CupAndTapsShownAndProgressSurvivesARestart()
	{
		string data = Start();
		PlayLevel(0);
		// Three taps are past level 1's silver limit of two.
		Run(TAP, TAP, TAP, TAP, "wait 6");
		Assert.Equal("LevelCompletePopup", MenuManager.Instance.CurrentPopupName);
		string show = Show();
		Assert.Contains("text CLEARED: Level cleared!", show);
		Assert.Contains("text TAPS: You did it in 3 taps!", show);
		Assert.Contains("score_cup_bronze", show);
		Assert.DoesNotContain("score_cup_gold", show);
		
		// Another start on the same data: level 2 unlocked, level 1's bronze and the score kept.
		Start(data: data);
		Assert.Equal(2, HandleData.LevelsUnlocked);
		Assert.Equal(new[] { 1, 0, 0, 0, 0 }, HandleData.LevelsPlayed);
		Assert.Equal(1, HandleData.Score);
		Assert.Contains("text SCORE: 1\n", Show());
		Run("click StartGame", "wait 3");
		show = Show();
		Assert.Contains("thumbnail x2", show);
		Assert.Contains("lock x3", show);
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void LevelComplete_ReplayNextLevelAndSelectLevel()
	{
		Start();
		PlayLevel(0);
		Run(TAP, TAP, TAP, TAP, "wait 6");
		Assert.Equal(1, HandleData.Score);
		
		// Replay: the same level from the start, and a gold this time adds the difference.
		Run("click RETRY", "wait 0.5");
		Assert.Null(MenuManager.Instance.CurrentPopup);
		Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
		Assert.Equal(0, LevelData.CurrentLevel);
		Assert.Contains("Ring x2", Show());
		Run(TAP, "wait 6");
		Assert.Contains("score_cup_gold", Show());
		Assert.Equal(3, HandleData.Score);
		Assert.Equal(3, HandleData.LevelsPlayed[0]);
		
		// Next level: level 2 on the board.
		Run("click NEXT", "wait 3");
		Assert.Equal("InGameMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Null(MenuManager.Instance.CurrentPopup);
		Assert.Equal(1, LevelData.CurrentLevel);
		Assert.Contains("Rotator", Show());
		Run(TAP, TAP, "wait 6");
		Assert.Equal("LevelCompletePopup", MenuManager.Instance.CurrentPopupName);
		
		// Select level: back to the level select with three levels open.
		Run("click QUIT", "wait 3");
		Assert.Equal("LevelSelectMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Null(MenuManager.Instance.CurrentPopup);
		Assert.Contains("thumbnail x3", Show());
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void MainMenu_MusicButtonMutesUnmutesAndIsSaved()
	{
		string data = Start();
		Assert.True(Sound("MusicMenu").isPlaying);
		Assert.False(Sound("MusicMenu").mute);
		Run("click Music");
		Assert.True(Sound("MusicMenu").mute);
		Assert.False(GlobalData.MusicEnabled);
		Assert.False(GlobalData.SoundEnabled);
		
		Start(data: data);
		Assert.False(GlobalData.MusicEnabled);
		Assert.True(Sound("MusicMenu").mute);
		Run("click Music");
		Assert.False(Sound("MusicMenu").mute);
		Assert.True(GlobalData.SoundEnabled);
		
		Start(data: data);
		Assert.True(GlobalData.MusicEnabled);
		Assert.False(Sound("MusicMenu").mute);
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void MainMenu_CreditsBackLinksAndQuit()
	{
		Start();
		Run("click Credits", "wait 3");
		Assert.Equal("CreditsMenu", MenuManager.Instance.CurrentMenuName);
		Run("click back", "wait 3");
		Assert.Equal("MainMenu", MenuManager.Instance.CurrentMenuName);
		
		Assert.Contains("OpenURL: https://www.facebook.com/", Captured(() => Run("click Facebook")));
		Assert.Contains("OpenURL: https://twitter.com/", Captured(() => Run("click Twitter")));
		Assert.Equal("MainMenu", MenuManager.Instance.CurrentMenuName);
		
		Assert.False(Application.QuitRequested);
		Run("click back");
		Assert.True(Application.QuitRequested);
		Assert.Empty(Engine.Exceptions);
	}
	
	[Fact]
	public void OldSaves_PositionalDataIsConverted()
	{
		// Rows: unlocked, medals, name, score, music, sound, downloads, taps, published.
		Start("3\n2,1,0,0,0\nsomeone\n3\nFalse\nTrue\n4\n17\n1");
		Assert.Equal(3, HandleData.LevelsUnlocked);
		Assert.Equal(new[] { 2, 1, 0, 0, 0 }, HandleData.LevelsPlayed);
		Assert.Equal("someone", HandleData.UserName);
		// The score shown adds the downloads to the medals.
		Assert.Equal(3 + 4, HandleData.Score);
		Assert.False(GlobalData.MusicEnabled);
		Assert.True(GlobalData.SoundEnabled);
		Assert.Equal(17, HandleData.TotalTaps);
		Assert.Equal(1, HandleData.LevelsPublished);
		// Written back in the keyed form.
		string saved = PlayerPrefs.GetString("SaveData");
		Assert.StartsWith("LevelsUnlocked|3\nLevelsPlayed|2,1,0,0,0\n", saved);
		Assert.Contains("UserName|someone\n", saved);
		
		Assert.Contains("text SCORE: 7\n", Show());
		Run("click StartGame", "wait 3");
		Assert.Contains("thumbnail x3", Show());
		Assert.Empty(Engine.Exceptions);
	}
}
