using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the single-player game rests on: Ball's collisions played on small levels, Timer,
/// HandleData's save, load, conversion and unlocking, TrophyData, the level text round trip and
/// MenuManager's transition.
/// </summary>
public class RulesTests
{
	const float FRAME = GameScene.FRAME_TIME;
	
	/// <summary>
	/// Level text (format at the top of LevelData.cs) from cells "row column char [direction [floor]]".
	/// </summary>
	static string Level(params string[] cells)
	{
		char[,,] layers = new char[3, GlobalData.ROWS, GlobalData.COLUMNS];
		for (int r = 0; r < GlobalData.ROWS; r++)
			for (int c = 0; c < GlobalData.COLUMNS; c++)
			{
				layers[0, r, c] = '.';
				layers[1, r, c] = layers[2, r, c] = '0';
			}
		foreach (string cell in cells)
		{
			string[] p = cell.Split(' ');
			int row = int.Parse(p[0]), column = int.Parse(p[1]);
			layers[0, row, column] = p[2][0];
			if (p.Length > 3) layers[1, row, column] = p[3][0];
			if (p.Length > 4) layers[2, row, column] = p[4][0];
		}
		System.Text.StringBuilder text = new System.Text.StringBuilder();
		for (int l = 0; l < 3; l++)
		{
			if (l > 0) text.Append('\n');
			for (int r = 0; r < GlobalData.ROWS; r++)
			{
				for (int c = 0; c < GlobalData.COLUMNS; c++) text.Append(layers[l, r, c]);
				text.Append('\n');
			}
		}
		return text.ToString();
	}
	
	/// <summary>
	/// From the main menu, starts the level as LevelSelectMenu.StartLevel does, then releases Space
	/// once, which starts the balls.
	/// </summary>
	static void Play(string level)
	{
		TestGame.Start();
		GameScene.Wait(4f);
		LevelData.ConvertStringToLevel(level);
		LevelData.CurrentLevel = 0;
		LevelData.CurrentServerLevel = null;
		MenuManager.Instance.StartTransition(MenuManager.Instance.GetComponent<InGameMenu>());
		GameScene.Wait(3f);
		Assert.Equal("InGameMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
		GameScene.Key(KeyCode.Space);
		Assert.True(GameManager.Instance.LevelStarted);
	}
	
	static GameObject At(int row, int column)
	{
		return GameManager.Instance.LevelSystem.LevelGameObjects.GetObject(row, column);
	}
	
	static GameObject BallAt(int row, int column)
	{
		Vector3 cell = LevelSystem.GetCellPosition(row, column);
		return GameManager.Instance.BallObjects.Find(b => Vector2.Distance(b.transform.position, cell) < 0.1f);
	}
	
	static Entity.Direction Dir(GameObject obj)
	{
		return obj.GetComponent<Entity>().CurrentDirection;
	}
	
	/// <summary>
	/// Runs frames for the given time; for each ball, its direction now and each change of it with
	/// where the ball was right after.
	/// </summary>
	static List<(Entity.Direction dir, Vector3 at)>[] Track(float seconds, params GameObject[] balls)
	{
		var turns = new List<(Entity.Direction dir, Vector3 at)>[balls.Length];
		for (int i = 0; i < balls.Length; i++)
			turns[i] = new List<(Entity.Direction, Vector3)> { (Dir(balls[i]), balls[i].transform.position) };
		for (float t = 0; t < seconds; t += FRAME)
		{
			Engine.Step(FRAME);
			for (int i = 0; i < balls.Length; i++)
				if (Dir(balls[i]) != turns[i][turns[i].Count - 1].dir)
					turns[i].Add((Dir(balls[i]), balls[i].transform.position));
		}
		return turns;
	}
	
	static bool RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds; t += FRAME)
		{
			Engine.Step(FRAME);
			if (done()) return true;
		}
		return false;
	}
	
	// Ball
	
	[Fact]
	public void WallsAndBoardEdgesSendTheBallBack()
	{
		Play(Level("5 3 B 3", "5 8 W", "3 20 B 0"));
		GameObject a = BallAt(5, 3), b = BallAt(3, 20);
		var turns = Track(9f, a, b);
		
		// West into the left edge, east into the wall, which it never passes.
		Assert.Equal(Entity.Direction.EAST, turns[0][1].dir);
		Assert.True(turns[0][1].at.x < 0.05f);
		Assert.Equal(Entity.Direction.WEST, turns[0][2].dir);
		Assert.InRange(turns[0][2].at.x, 1.3f, 1.6f);
		// North into the top edge, south into the bottom one.
		Assert.Equal(Entity.Direction.SOUTH, turns[1][1].dir);
		Assert.True(turns[1][1].at.y > 0f);
		Assert.Equal(Entity.Direction.NORTH, turns[1][2].dir);
		Assert.True(turns[1][2].at.y < -3.7f);
	}
	
	[Fact]
	public void TriangleTurnsOrBouncesTheBallByItsDirection()
	{
		// Both triangles point NORTH. Ball a comes from above (turns EAST) and later from the east
		// (turns NORTH); ball b comes from the west and bounces.
		Play(Level("2 5 B 2", "5 5 T 0", "12 10 B 1", "12 15 T 0"));
		GameObject a = BallAt(2, 5), b = BallAt(12, 10);
		Vector3 triangle = At(5, 5).transform.position;
		var turns = Track(9f, a, b);
		
		Assert.Equal(Entity.Direction.EAST, turns[0][1].dir);
		Assert.True(Vector2.Distance(turns[0][1].at, triangle) < 0.03f);
		Assert.Equal(Entity.Direction.WEST, turns[0][2].dir);
		Assert.Equal(Entity.Direction.NORTH, turns[0][3].dir);
		Assert.True(Vector2.Distance(turns[0][3].at, triangle) < 0.03f);
		
		Assert.Equal(Entity.Direction.WEST, turns[1][1].dir);
		Assert.InRange(turns[1][1].at.x, 2.7f, 3.0f);
	}
	
	[Fact]
	public void CollectingTheLastRingEndsTheLevel()
	{
		Play(Level("5 2 B 1", "5 6 O", "5 12 O"));
		GameObject first = At(5, 6), last = At(5, 12);
		
		Assert.True(RunUntil(() => !first.activeSelf, 2f));
		Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
		Assert.True(RunUntil(() => GameManager.Instance.CurrentGameState == GameManager.GameState.MENU, 2f));
		Assert.False(last.activeSelf);
		Assert.Equal(string.Empty, MenuManager.Instance.CurrentPopupName);
		
		GameScene.Wait(1.3f);
		Assert.Equal("LevelCompletePopup", MenuManager.Instance.CurrentPopupName);
	}
	
	[Fact]
	public void SpikesKillAndTheLastDeathIsGameOver()
	{
		Play(Level("5 2 B 1", "5 6 S", "12 2 B 1", "12 12 S"));
		GameObject a = BallAt(5, 2), b = BallAt(12, 2);
		
		GameScene.Wait(1f);
		Assert.False(a.activeSelf);
		Assert.True(b.activeSelf);
		Assert.Equal(1, GameManager.Instance.ActiveBallObjects);
		Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
		
		GameScene.Wait(1.5f);
		Assert.Equal(GameManager.GameState.GAMEOVER, GameManager.Instance.CurrentGameState);
		Assert.Equal(2, GameManager.Instance.Deaths);
	}
	
	[Fact]
	public void BreakableBlockSendsTheBallBackAndBreaks()
	{
		Play(Level("5 2 B 1", "5 8 X"));
		GameObject ball = BallAt(5, 2), block = At(5, 8);
		var turns = Track(8f, ball)[0];
		
		Assert.Equal(Entity.Direction.WEST, turns[1].dir);
		Assert.InRange(turns[1].at.x, 1.3f, 1.6f);
		Assert.False(block.activeSelf);
		// Back from the left edge, the ball runs through the block's cell to the right edge.
		Assert.Equal(Entity.Direction.EAST, turns[2].dir);
		Assert.Equal(Entity.Direction.WEST, turns[3].dir);
		Assert.True(turns[3].at.x > 4.8f);
	}
	
	[Fact]
	public void SplitterSplitsOnlyUpToMaxActiveBalls()
	{
		// The ball splits at the first splitter into one going north and itself going south. The
		// second splitter would split a ball going south too, but two balls are the most.
		Play(Level("5 2 B 1", "5 6 P 0", "12 6 P 1"));
		GameObject ball = BallAt(5, 2);
		float first = At(5, 6).transform.position.y, second = At(12, 6).transform.position.y;
		var turns = Track(4f, ball)[0];
		
		Assert.Equal(GlobalData.MAX_ACTIVE_BALLS, GameManager.Instance.BallObjects.Count);
		GameObject clone = GameManager.Instance.BallObjects.Find(b => b != ball);
		Assert.Equal(Entity.Direction.SOUTH, turns[1].dir);
		Assert.Equal(Entity.Direction.NORTH, turns[2].dir);
		Assert.InRange(turns[2].at.y, second, first);
		Assert.True(clone.transform.position.y > first);
		Assert.True(Mathf.Abs(clone.transform.position.x - ball.transform.position.x) < 0.01f);
	}
	
	[Fact]
	public void TeleportSendsTheBallToItsTwinOfTheSameType()
	{
		// The lone teleport 2 comes first among the level objects; it must not be taken as the twin.
		Play(Level("2 15 2", "5 2 B 1", "5 8 1", "14 20 1"));
		GameObject ball = BallAt(5, 2);
		Vector3 entry = At(5, 8).transform.position, twin = At(14, 20).transform.position;
		
		Assert.True(RunUntil(() => ball.transform.position.y < -2f, 3f));
		Assert.Equal(twin.y, ball.transform.position.y, 2);
		Assert.InRange(ball.transform.position.x, twin.x + 0.1f, twin.x + 0.2f);
		Assert.Equal(Entity.Direction.EAST, Dir(ball));
		
		// Off the right edge and back west into the twin, out beside the first one.
		Assert.True(RunUntil(() => ball.transform.position.y > -2f, 3f));
		Assert.Equal(entry.y, ball.transform.position.y, 2);
		Assert.InRange(ball.transform.position.x, entry.x - 0.2f, entry.x - 0.1f);
		Assert.Equal(Entity.Direction.WEST, Dir(ball));
	}
	
	[Fact]
	public void ButtonTogglesLinkedUpDownsAndOnlyRaisedOnesBlock()
	{
		// Walls at columns 10 (linked, up) and 15 (linked, down) and an unlinked one out of the way.
		Play(Level("5 2 B 1", "5 5 U", "5 10 W 0 3", "5 15 W 0 4", "15 20 W 0 1"));
		GameObject ball = BallAt(5, 2);
		UpDown near = At(5, 10).GetComponent<UpDown>(), far = At(5, 15).GetComponent<UpDown>(), free = At(15, 20).GetComponent<UpDown>();
		Assert.True(near.Up && !far.Up);
		
		Assert.True(RunUntil(() => ball.transform.position.x > 1.1f, 2f));
		Assert.True(!near.Up && far.Up && free.Up);
		var turns = Track(2.5f, ball)[0];
		
		// Through the sunk wall, back from the raised one.
		Assert.Equal(Entity.Direction.WEST, turns[1].dir);
		Assert.InRange(turns[1].at.x, 2.6f, 3.0f);
	}
	
	[Fact]
	public void DrawnLineBouncesOnlyBallsCrossingIt()
	{
		// Holding makes a and c draw lines along row 10 (east and west) and b one south down
		// column 6. b then crosses a's line and bounces, and passes along its own on the way back;
		// a passes along c's line.
		Play(Level("10 2 B 1", "10 20 B 3", "2 6 B 2"));
		GameObject a = BallAt(10, 2), b = BallAt(2, 6);
		GameScene.Press(new Vector3(512f, 384f, 0f), 1f);
		Assert.Contains(GameManager.Instance.LineObjects, l => l.GetComponent<LineRenderer>().enabled && Dir(l) == Entity.Direction.EAST);
		Assert.Contains(GameManager.Instance.LineObjects, l => l.GetComponent<LineRenderer>().enabled && Dir(l) == Entity.Direction.SOUTH);
		var turns = Track(3.5f, b, a);
		
		Assert.Equal(Entity.Direction.NORTH, turns[0][1].dir);
		Assert.InRange(turns[0][1].at.y, -2f, -1.8f);
		Assert.Equal(Entity.Direction.SOUTH, turns[0][2].dir);
		Assert.True(turns[0][2].at.y > 0f);
		Assert.Equal(Entity.Direction.WEST, turns[1][1].dir);
		Assert.True(turns[1][1].at.x > 4.8f);
	}
	
	// Timer
	
	[Fact]
	public void TimerCountsOnlyWhileStartedAndRegisteredOnce()
	{
		TestGame.Start();
		GameScene.Wait(0.1f);
		Timer timer = new Timer(0.5f);
		timer.Initialize();
		Engine.Step(0.25f);
		Assert.Equal(0f, timer.GetTime());
		
		timer.SetStart(true);
		Engine.Step(0.25f);
		Assert.Equal(0.5f, timer.GetPercentage());
		Assert.False(timer.ExceedsLimit(true));
		Engine.Step(0.25f);
		Engine.Step(0.25f);
		Assert.Equal(1f, timer.GetPercentage());
		Assert.True(timer.ExceedsLimit(false));
		Assert.Equal(0.75f, timer.GetTime());
		Assert.True(timer.ExceedsLimit(true));
		Assert.Equal(0f, timer.GetTime());
		Engine.Step(0.25f);
		Assert.Equal(0.25f, timer.GetTime());
		
		// Registering again moves it, so it still counts once a frame.
		timer.Initialize();
		Engine.Step(0.25f);
		Assert.Equal(0.5f, timer.GetTime());
		timer.SetStart(false);
		Engine.Step(0.25f);
		timer.Reset();
		Assert.Equal(0f, timer.GetTime());
		Assert.False(timer.GetStart());
		timer.SetStart(true);
		timer.Remove();
		Engine.Step(0.25f);
		Assert.Equal(0f, timer.GetTime());
	}
	
	// HandleData
	
	[Fact]
	public void ProgressSavedInPlayerPrefsLoadsOnTheNextStart()
	{
		string data = TestGame.Start();
		GameScene.Wait(0.5f);
		HandleData.SetLevelPlayed(0, 2);
		HandleData.AddID("ab12");
		HandleData.AddID("cd34");
		HandleData.TotalTaps = 17;
		HandleData.UserName = "tester";
		GlobalData.MusicEnabled = false;
		HandleData.ToggleMusic();
		
		TestGame.Start(data: data);
		GameScene.Wait(0.5f);
		Assert.Equal(2, HandleData.LevelsUnlocked);
		Assert.Equal(new[] { 2, 0, 0, 0, 0 }, HandleData.LevelsPlayed);
		Assert.Equal(new[] { "ab12", "cd34" }, HandleData.OpenIDs);
		Assert.Equal(17, HandleData.TotalTaps);
		Assert.Equal("tester", HandleData.UserName);
		Assert.Equal(2, HandleData.Score);
		Assert.False(GlobalData.MusicEnabled);
	}
	
	[Fact]
	public void OldPositionalSaveIsConvertedAndRewritten()
	{
		string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		// unlocked, medals, name, score, music, sound, downloads, taps, published
		PlayerPrefs.SetString("SaveData", "3\n2,1\noldname\n40\nFalse\nTrue\n12\n7\n2");
		
		TestGame.Start(data: data);
		GameScene.Wait(0.5f);
		Assert.Equal(3, HandleData.LevelsUnlocked);
		Assert.Equal(new[] { 2, 1, 0, 0, 0 }, HandleData.LevelsPlayed);
		Assert.Equal("oldname", HandleData.UserName);
		Assert.Equal(52, HandleData.Score);
		Assert.False(GlobalData.MusicEnabled);
		Assert.Equal(7, HandleData.TotalTaps);
		Assert.Equal(2, HandleData.LevelsPublished);
		Assert.StartsWith("LevelsUnlocked|3\nLevelsPlayed|2,1,0,0,0\n", PlayerPrefs.GetString("SaveData"));
	}
	
	[Fact]
	public void FirstCompletionUnlocksAndBetterCupsAddTheDifference()
	{
		TestGame.Start();
		GameScene.Wait(0.5f);
		Assert.Equal(1, HandleData.LevelsUnlocked);
		
		HandleData.SetLevelPlayed(0, 1);
		Assert.Equal(2, HandleData.LevelsUnlocked);
		Assert.Equal(1, HandleData.Score);
		HandleData.SetLevelPlayed(0, 3);
		HandleData.SetLevelPlayed(0, 2);
		Assert.Equal(2, HandleData.LevelsUnlocked);
		Assert.Equal(3, HandleData.LevelsPlayed[0]);
		Assert.Equal(3, HandleData.Score);
		
		// Never more unlocked than there are levels.
		for (int i = 1; i < LevelData.TextAssets.Length; i++) HandleData.SetLevelPlayed(i, 1);
		Assert.Equal(LevelData.TextAssets.Length, HandleData.LevelsUnlocked);
	}
	
	[Fact]
	public void BuyingTheFullVersionKeepsCupsAndUnlocksOnlyWhenAllWerePlayed()
	{
		foreach (int played in new[] { 2, 1 })
		{
			TestGame.Start();
			GlobalData.isLiteVersion = true;
			GameScene.Wait(0.5f);
			Assert.Equal(2, LevelData.TextAssets.Length);
			for (int i = 0; i < played; i++) HandleData.SetLevelPlayed(i, 3 - i);
			Assert.Equal(2, HandleData.LevelsUnlocked);
			
			GameManager.Instance.InAppPurchaseSystem.CompleteProductPurchase("inapp_singleplayer");
			Assert.Equal(5, LevelData.TextAssets.Length);
			Assert.Equal(played == 2 ? new[] { 3, 2, 0, 0, 0 } : new[] { 3, 0, 0, 0, 0 }, HandleData.LevelsPlayed);
			Assert.Equal(played == 2 ? 3 : 2, HandleData.LevelsUnlocked);
		}
	}
	
	// TrophyData
	
	[Fact]
	public void TrophyLimitsGiveGoldSilverOrBronze()
	{
		TestGame.Start();
		GameScene.Wait(0.1f);
		// Level 2's limits are gold 1, silver 5 (Resources/Levels/trophies.txt).
		Assert.Equal(1, TrophyData.GetTrophyLimit(1, 0));
		Assert.Equal(5, TrophyData.GetTrophyLimit(1, 1));
		Assert.Equal(3, TrophyData.GetTrophy(1, 1));
		Assert.Equal(2, TrophyData.GetTrophy(1, 2));
		Assert.Equal(2, TrophyData.GetTrophy(1, 5));
		Assert.Equal(1, TrophyData.GetTrophy(1, 6));
		Assert.Equal(3, TrophyData.GetTrophy(LevelData.TextAssets.Length, 50));
	}
	
	// Level text
	
	[Fact]
	public void LevelTextRoundTripsThroughTheLayers()
	{
		string text = Level("0 0 W 0 1", "0 25 T 1 2", "19 0 R 2 3", "19 25 O 3 4", "7 7 B 1",
			"3 4 S", "3 5 X", "3 6 P 2", "3 7 1", "3 8 2", "3 9 3", "3 10 U");
		// Carriage returns and empty lines are skipped.
		LevelData.ConvertStringToLevel(text.Replace("\n", "\r\n\r\n"));
		Assert.Equal(12, LevelData.LevelObjectsLayer.GetIndex(3, 10));
		Assert.Equal(3, LevelData.LevelObjectsRotation.GetIndex(19, 25));
		Assert.Equal(4, LevelData.FloorObjectsLayer.GetIndex(19, 25));
		Assert.Equal(text, LevelData.ConvertLevelToTextAsset(LevelData.FloorObjectsLayer, LevelData.LevelObjectsLayer, LevelData.LevelObjectsRotation));
		
		LevelData.ConvertStringToLevel(text.Replace("U", "?"));
		Assert.Equal(0, LevelData.LevelObjectsLayer.GetIndex(3, 10));
	}
	
	// GlobalData
	
	[Fact]
	public void ScreenSizeIsTheWholeScreenAlsoBeforeTheResolutionIsSet()
	{
		GlobalData.screen_resolution = 0f;
		Vector2 size = GlobalData.ScreenSize(5f, 1f, 2f);
		// 1024x768: 5 * 4/3 on each side of the centre, 5 above and below.
		Assert.Equal(40f / 3f, size.x, 4);
		Assert.Equal(-10f, size.y, 4);
	}
	
	// MenuManager
	
	[Fact]
	public void TransitionSwapsTheMenuWhileCoveredWithInputOff()
	{
		TestGame.Start();
		GameScene.Wait(4f);
		MenuManager manager = MenuManager.Instance;
		InputSystem input = GameManager.Instance.InputSystem;
		Material cover = System.Linq.Enumerable.First(Engine.Objects, o => o.name == "screen transition").renderer.material;
		Assert.Equal("MainMenu", manager.CurrentMenuName);
		Assert.True(input.InputEnabled);
		
		manager.StartTransition(manager.GetComponent<CreditsMenu>());
		float cutoffAtSwap = -1f;
		for (int frame = 0; frame < 300 && !input.InputEnabled; frame++)
		{
			Engine.Step(FRAME);
			if (cutoffAtSwap < 0f && manager.CurrentMenuName == "CreditsMenu") cutoffAtSwap = cover.GetFloat("_Cutoff");
			if (cutoffAtSwap < 0f) Assert.Equal("MainMenu", manager.CurrentMenuName);
		}
		
		Assert.Equal(0f, cutoffAtSwap);
		Assert.True(input.InputEnabled);
		Assert.False(manager.IsTransitioning);
		Assert.Equal("CreditsMenu", manager.CurrentMenuName);
		Assert.Equal(1f, cover.GetFloat("_Cutoff"));
	}
}
