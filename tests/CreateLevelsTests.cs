/*
 * Runs the level-creation flow end to end by stepping the game frame by frame and asserting on
 * menus, popups, visible text, level layers and the files in the save folder. Open starts the game
 * and, when asked, a LevelServer.Server on a free port; the server and the data folder are kept in
 * fields so a later Open in the same test restarts on the same files and server. Seed,
 * BobPublished and direct posts to the server must run inside Open's seed callback, after the game
 * has loaded and before the user levels menu is opened, so that menu sees them. Until and
 * PopupsUntil advance frames until a condition holds, and Dispose stops any server the test
 * started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Create levels: the user levels menu, the level editor, saving, test play, publishing
/// and removing levels, played through the host's scene as a player would, with the levels
/// server stand-in on a free loopback port.
/// </summary>
public class CreateLevelsTests : IDisposable
{
	/// <summary>
	/// Created by the first Open that wants a server and reused by later calls; stays null in tests
	/// that never ask for one.
	/// </summary>
	LevelServer.Server server;
	/// <summary>
	/// The save folder TestGame.Start returns; it is null until the first Open and is passed back
	/// on every later start.
	/// </summary>
	string data;
	
	/// <summary>
	/// xUnit builds a new instance for each test and disposes it afterwards, so each server lives
	/// only as long as one test.
	/// </summary>
	public void Dispose()
	{
		if (server != null) server.Stop();
	}
	
	#region helpers
	
	/// <summary>
	/// Starts the game (with a levels server unless told not to), lets the player's levels be
	/// given once it has loaded, and goes from the main menu to the user levels menu.
	/// </summary>
	void Open(bool withServer = true, Action seed = null)
	{
		if (withServer && server == null)
		{
			server = new LevelServer.Server(LevelServer.Server.FreePort());
			server.Start();
		}
		// Passing data back keeps the same levels and prefs across restarts;
		// SaveWritesTheLevelAndItIsListedAfterARestart depends on this.
		data = TestGame.Start(server == null ? null : server.URL, data);
		TestGame.Run("wait 4");
		// The callback runs after the four-second load, so the game's singletons exist, and before
		// Create, so the menu lists what it writes.
		if (seed != null) seed();
		TestGame.Run("click Create", "wait 3");
		Assert.Equal("UserLevelsMenu", MenuManager.Instance.CurrentMenuName);
	}
	
	static string Template(int number)
	{
		// Templates are read from the test output folder, not from the save folder.
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Templates", "template" + number + ".txt"));
	}
	
	/// <summary>
	/// A saved level in slot index, as a player who made it before has it: template 3 unless
	/// told (the ball at row 10, column 4 runs east into the ring), published when a code is given.
	/// </summary>
	void Seed(int index, string name, string code, string level = null)
	{
		// Both folders are created because the game may not have written any level yet when Seed
		// runs.
		Directory.CreateDirectory(Path.Combine(data, "Levels"));
		Directory.CreateDirectory(Path.Combine(data, "LevelInfo"));
		File.WriteAllText(Path.Combine(data, "Levels", "level" + index + ".txt"), level ?? Template(3));
		// The info file is the name alone, or the name, a newline and the code; tests read the
		// code back with Split('\n')[1].
		File.WriteAllText(Path.Combine(data, "LevelInfo", "level" + index + ".txt"), name + (code == null ? string.Empty : "\n" + code));
	}
	
	/// <summary>
	/// The player "Bob" is known to the game (he published before); returns the code of a level
	/// of his the server has.
	/// </summary>
	string BobPublished(string name, string level)
	{
		// Setting the name and calling SetUsername makes the game treat Bob as a player who has
		// published, so Publish skips the name popup.
		HandleData.UserName = "Bob";
		Database.Instance.SetUsername();
		// The server's answer to save_level is used as the level's code.
		return TestGame.Post(server, "save_level", "user_id", "Bob", "level_name", name, "level_data", level);
	}
	
	static string Info(string folder, int index)
	{
		string path = Path.Combine(folder, "LevelInfo", "level" + index + ".txt");
		// Null when the file is gone, which is how deletion is checked.
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}
	
	static string CurrentPopup { get { return MenuManager.Instance.CurrentPopupName; } }
	
	/// <summary>
	/// Frames until the condition holds, at most the given seconds of them.
	/// </summary>
	static bool Until(Func<bool> condition, float seconds = 15f)
	{
		// The condition is checked before each frame and once more after the last; a condition
		// that already holds takes no frames, and a false one returns false after about the given
		// time.
		for (float t = 0f; t < seconds; t += GameScene.FRAME_TIME)
		{
			if (condition()) return true;
			Engine.Step(GameScene.FRAME_TIME);
		}
		return condition();
	}
	
	/// <summary>
	/// The popup names seen, frame by frame, until the condition holds.
	/// </summary>
	static List<string> PopupsUntil(Func<bool> condition)
	{
		List<string> seen = new List<string>();
		Assert.True(Until(() =>
		{
			// A name is added only when it differs from the last one, so a popup shown for many
			// frames appears once; this is what lets a brief WaitingPopup be seen.
			if (seen.Count == 0 || seen[seen.Count - 1] != CurrentPopup) seen.Add(CurrentPopup);
			return condition();
		}));
		return seen;
	}
	
	static void NewLevel(int thumbnail)
	{
		TestGame.Run("click NEW", "wait 1", "click thumbnail " + thumbnail, "wait 3");
		Assert.Equal("LevelEditorMenu", MenuManager.Instance.CurrentMenuName);
	}
	
	static void Tap(int row, int column)
	{
		// The cell's world position is turned into a screen point through the main camera and
		// pressed for zero seconds.
		GameScene.Press(Camera.main.WorldToScreenPoint(LevelSystem.GetCellPosition(row, column)), 0f);
	}
	
	/// <summary>
	/// Test, start the ball with a tap, and play until the level ends.
	/// </summary>
	static void TestPlay()
	{
		// The click at 512,300 starts the ball; the level must contain a ball that reaches the
		// ring, or Until gives up after 15 seconds and the assert fails.
		TestGame.Run("click Test", "wait 3", "click 512 300");
		Assert.True(Until(() => CurrentPopup == "TestCompletePopup"));
	}
	
	static string Text(string id)
	{
		// Only visible objects count, and the first match wins; a hidden or absent label gives
		// null.
		foreach (GameObject obj in GameScene.VisibleObjects())
		{
			if (obj.name == id && obj.GetComponent<TextMesh>() != null) return obj.GetComponent<TextMesh>().text;
		}
		return null;
	}
	
	static bool Shown(string name)
	{
		// Checks the first pixel lookup of that name; null means nothing with that name is drawn.
		return GameScene.PixelOf(name, 0) != null;
	}
	
	static LevelEditorMenu Editor { get { return LevelEditorManager.Instance.GetComponent<LevelEditorMenu>(); } }
	
	#endregion
	#region user levels, editor and publishing
	
	[Fact]
	public void NewLevelFromTemplate()
	{
		Open(false);
		TestGame.Run("click NEW", "wait 1");
		Assert.Equal("LevelTemplatePopup", CurrentPopup);
		Assert.Contains("thumbnail x6", GameScene.Show());
		
		TestGame.Run("click thumbnail 2", "wait 3");
		Assert.Equal("LevelEditorMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Equal(GameManager.GameState.EDITOR, GameManager.Instance.CurrentGameState);
		Assert.Equal((int)Entity.EntityType.BALL + 1, LevelData.LevelObjectsLayer.GetIndex(10, 4));
		Assert.Equal((int)Entity.EntityType.RING + 1, LevelData.LevelObjectsLayer.GetIndex(10, 20));
		Assert.Contains("Wall x88, Ball, Ring", GameScene.Show());
		Assert.Equal(LevelEditorMenu.NAME_PLACEHOLDER, Text("LevelName"));
	}
	
	[Fact]
	public void EditPlacesTurnsAndTakesAwayObjects()
	{
		Open(false);
		NewLevel(0);
		TestGame.Run("click ToolTRIANGLE");
		Tap(5, 5);
		Assert.Equal((int)Entity.EntityType.TRIANGLE + 1, LevelData.LevelObjectsLayer.GetIndex(5, 5));
		GameObject triangle = GameScene.VisibleObjects().Find(o => o.name == "Triangle");
		Assert.NotNull(triangle);
		float angle = triangle.transform.eulerAngles.z;
		
		// Tapping a filled cell with the same tool turns the object instead of placing another:
		// the rotation index goes from 0 to 1.
		Tap(5, 5);
		Assert.Equal(1, LevelData.LevelObjectsRotation.GetIndex(5, 5));
		triangle = GameScene.VisibleObjects().Find(o => o.name == "Triangle");
		Assert.NotEqual(angle, triangle.transform.eulerAngles.z);
		
		TestGame.Run("click ToolERASER");
		Tap(5, 5);
		Assert.Equal(0, LevelData.LevelObjectsLayer.GetIndex(5, 5));
		Assert.False(Shown("Triangle"));
	}
	
	[Fact]
	public void EditTypesANameWithBackspaceAndEnter()
	{
		Open(false);
		NewLevel(0);
		TestGame.Run("click textField");
		Assert.Equal("Type to change name", Text("LevelName"));
		// The backspace removes the "y" and the newline commits "Maze"; the "x" typed afterwards
		// is ignored because editing has ended.
		GameScene.Type("Mazey\b\n");
		GameScene.Type("x");
		Assert.Equal("Maze", Editor.LevelName);
		Assert.Equal("Maze", Text("LevelName"));
		
		// Emptied, the name goes back to the placeholder.
		TestGame.Run("click textField");
		// Four backspaces remove all of "Maze".
		GameScene.Type("\b\b\b\b\n");
		Assert.Equal(LevelEditorMenu.NAME_PLACEHOLDER, Editor.LevelName);
		Assert.Equal(LevelEditorMenu.NAME_PLACEHOLDER, Text("LevelName"));
	}
	
	[Fact]
	public void ALevelWithAnEmptyNameCannotBePublished()
	{
		Open();
		NewLevel(2);
		TestPlay();
		// With the placeholder name PUBLISH does nothing: the popup stays and the server has no
		// newest levels.
		TestGame.Run("click PUBLISH", "wait 1");
		Assert.Equal("TestCompletePopup", CurrentPopup);
		Assert.Equal(string.Empty, TestGame.Post(server, "load_newest_levels"));
	}
	
	[Fact]
	public void SaveWritesTheLevelAndItIsListedAfterARestart()
	{
		Open(false);
		NewLevel(2);
		TestGame.Run("click ToolTRIANGLE");
		Tap(5, 5);
		TestGame.Run("click textField");
		GameScene.Type("Maze\n");
		// Leaving with unsaved changes asks first through SavePopup.
		TestGame.Run("click back", "wait 1");
		Assert.Equal("SavePopup", CurrentPopup);
		TestGame.Run("click SAVE", "wait 3");
		Assert.Equal("UserLevelsMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Equal("Maze", Info(data, 0));
		
		// Restarts the game on the same save folder; the level must be read back from disk.
		Open(false);
		Assert.Equal("Maze", Text("NAME0"));
		TestGame.Run("click LEVEL0", "wait 3");
		Assert.Equal("LevelEditorMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Equal("Maze", Text("LevelName"));
		Assert.Equal((int)Entity.EntityType.TRIANGLE + 1, LevelData.LevelObjectsLayer.GetIndex(5, 5));
	}
	
	[Fact]
	public void DoNotSaveLeavesTheList()
	{
		Open(false, () => Seed(0, "Old", null));
		NewLevel(2);
		TestGame.Run("click back", "wait 1", "click QUIT", "wait 3");
		Assert.Equal("UserLevelsMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Equal("Old", Text("NAME0"));
		Assert.Equal("New level", Text("NAME1"));
		// Quitting without saving writes no file, so only the seeded level is on disk.
		Assert.Single(Directory.GetFiles(Path.Combine(data, "Levels")));
	}
	
	[Fact]
	public void TestPlayEndsInTestCompletePopupAndBackReturnsToEditing()
	{
		Open(false);
		NewLevel(2);
		TestPlay();
		Assert.True(Editor.PublishMode);
		Assert.False(Shown("Ring"));
		
		TestGame.Run("click EDIT", "wait 3");
		Assert.Null(MenuManager.Instance.CurrentPopup);
		Assert.False(Editor.PublishMode);
		Assert.Equal(GameManager.GameState.EDITOR, GameManager.Instance.CurrentGameState);
		Assert.True(Shown("Ring") && Shown("ToolWALL") && Shown("back"));
		// Editing works again.
		Tap(5, 5);
		Assert.Equal((int)Entity.EntityType.WALL + 1, LevelData.LevelObjectsLayer.GetIndex(5, 5));
	}
	
	[Fact]
	public void PublishAsksANameFirstThenShowsTheCodeAndTheLevelIsFoundByIt()
	{
		Open();
		// Ann's level on the server makes "Ann" a taken name; typing "ann" is still refused.
		TestGame.Post(server, "save_level", "user_id", "Ann", "level_name", "Other", "level_data", Template(2));
		NewLevel(2);
		TestPlay();
		// The TestCompletePopup accepts typing directly, so the name is set without clicking the
		// text field.
		GameScene.Type("Maze\n");
		TestGame.Run("click PUBLISH", "wait 0.2");
		Assert.Equal("UserNamePopup", CurrentPopup);
		
		// Taken, then empty: refused.
		GameScene.Type("ann\n");
		Assert.True(Until(() => Text("EXISTS") == "Already exists!"));
		// Three backspaces empty "ann", and an empty name gives a different message.
		GameScene.Type("\b\b\b\n");
		Assert.Equal("Invalid username!", Text("EXISTS"));
		Assert.Equal("UserNamePopup", CurrentPopup);
		
		GameScene.Type("Bob\n");
		List<string> popups = PopupsUntil(() => CurrentPopup == "PublishPopup");
		Assert.Contains("WaitingPopup", popups);
		string code = Text("PUBLISH_CODE");
		Assert.Equal(4, code.Length);
		// The stored level must equal the editor's current layers written as level text.
		Assert.Equal(TestGame.Post(server, "load_level", "level_id", code), LevelData.ConvertLevelToTextAsset(LevelData.FloorObjectsLayer, LevelData.LevelObjectsLayer, LevelData.LevelObjectsRotation));
		
		TestGame.Run("click PUBLISH", "wait 3");
		Assert.Equal("UserLevelsMenu", MenuManager.Instance.CurrentMenuName);
		Assert.StartsWith("Code: " + code, Text("INFO0"));
		Assert.True(Shown("PLAY0"));
		
		// A newer level is what the shared levels menu shows first.
		TestGame.Post(server, "save_level", "user_id", "Ann", "level_name", "Newer", "level_data", Template(2));
		TestGame.Run("click back", "wait 3", "click Shared", "wait 3");
		Assert.Equal("Newer", Text("LevelName"));
		TestGame.Run("click Search", "wait 1");
		Assert.Equal("CodePopup", CurrentPopup);
		// The search is given the code in lower case and still finds Bob's level.
		GameScene.Type(code.ToLower() + "\n");
		TestGame.Run("wait 2");
		Assert.Equal("Maze", Text("LevelName"));
		Assert.Equal("Bob", Text("UserName"));
		Assert.Contains("thumbnail,", GameScene.Show());
	}
	
	[Fact]
	public void EditingAndPublishingAgainKeepsTheCode()
	{
		Open(true, () => Seed(0, "Maze", BobPublished("Maze", Template(3)), Template(3)));
		string code = Info(data, 0).Split('\n')[1];
		TestGame.Run("click LEVEL0", "wait 3");
		TestGame.Run("click ToolWALL");
		Tap(5, 5);
		TestPlay();
		TestGame.Run("click PUBLISH");
		Assert.True(Until(() => CurrentPopup == "PublishPopup"));
		Assert.Equal(code, Text("PUBLISH_CODE"));
		Assert.Equal("Maze\n" + code, Info(data, 0));
		// Republishing leaves no code waiting in OpenIDs.
		Assert.Empty(HandleData.OpenIDs);
		// The server still has exactly one level: the existing code was reused rather than a new
		// level added.
		Assert.Equal(code + "\n", TestGame.Post(server, "load_newest_levels"));
		Assert.Equal('W', TestGame.Post(server, "load_level", "level_id", code).Split('\n')[5][5]);
	}
	
	[Fact]
	public void APublishedLevelShowsItsStatsAndPlaysFromTheServer()
	{
		// The server's copy has the ball and ring, downloaded twice and rated 4 and 5; the copy
		// saved here has only walls.
		Open(true, () =>
		{
			string code = BobPublished("Maze", Template(3));
			Seed(0, "Maze", code, Template(2));
			TestGame.Post(server, "download_level", "level_id", code);
			TestGame.Post(server, "download_level", "level_id", code);
			TestGame.Post(server, "rate_level", "user_id", "Ann", "level_id", code, "rating", "4");
			TestGame.Post(server, "rate_level", "user_id", "Cid", "level_id", code, "rating", "5");
		});
		// The rating shown is the mean of 4 and 5, that is 4.5.
		Assert.Matches("^Code: [A-Z0-9]{4}\nDownloads: 2  Rating: 4.5$", Text("INFO0"));
		
		// Play uses the server's copy (ball at row 10, column 4), not the walls-only copy saved
		// locally.
		TestGame.Run("click PLAY0", "wait 3");
		Assert.Equal("InGameMenu", MenuManager.Instance.CurrentMenuName);
		Assert.Equal((int)Entity.EntityType.BALL + 1, LevelData.LevelObjectsLayer.GetIndex(10, 4));
		TestGame.Run("click 512 300");
		Assert.True(Until(() => MenuManager.Instance.CurrentMenuName == "UserLevelsMenu"));
	}
	
	[Fact]
	public void ACodeTheServerNoLongerHasMakesTheLevelLocal()
	{
		// The server was never given "ZZZZ".
		Open(true, () => Seed(0, "Maze", "ZZZZ"));
		TestGame.Run("click PLAY0", "wait 1");
		Assert.Equal("ErrorPopup", CurrentPopup);
		Assert.StartsWith("Your level was not found", Text("ERROR"));
		
		TestGame.Run("click ERROR", "wait 1");
		Assert.Null(MenuManager.Instance.CurrentPopup);
		Assert.Equal("Maze", Info(data, 0));
		// The code line is dropped from the info file, so the level shows no stats and no Play
		// button.
		Assert.Null(Text("INFO0"));
		Assert.False(Shown("PLAY0"));
		Assert.Equal("Maze", Text("NAME0"));
	}
	
	[Fact]
	public void DeleteRemovesALocalLevelAndRemoveTakesAPublishedOneOffTheServer()
	{
		string code = null;
		Open(true, () =>
		{
			Seed(0, "Local", null);
			Seed(1, "Shared", code = BobPublished("Shared", Template(3)));
		});
		TestGame.Run("click REMOVE0", "wait 0.5");
		Assert.Equal("Are you sure you want to delete\n'Local'?", Text("MESSAGE"));
		TestGame.Run("click APPLY", "wait 0.5");
		Assert.Null(Info(data, 0));
		Assert.False(File.Exists(Path.Combine(data, "Levels", "level0.txt")));
		// The list closes up: the level in slot 1 is now shown first.
		Assert.Equal("Shared", Text("NAME0"));
		
		TestGame.Run("click REMOVE0", "wait 0.5");
		Assert.Equal("Remove", Text("APPLY"));
		TestGame.Run("click APPLY");
		List<string> popups = PopupsUntil(() => CurrentPopup == "MessagePopup");
		Assert.Contains("WaitingPopup", popups);
		Assert.StartsWith("Your level was successfully removed", Text("MESSAGE"));
		Assert.Equal("Level not found.", TestGame.Post(server, "load_level", "level_id", code));
		// Removing from the server keeps the local level, with its info file reduced to the name.
		Assert.Equal("Shared", Info(data, 1));
		Assert.Equal("Shared", Text("NAME0"));
		Assert.False(Shown("PLAY0"));
	}
	
	[Fact]
	public void WithoutAServerRemoveAndPublishFail()
	{
		// A player who has published before.
		Open(false, () =>
		{
			Seed(0, "Maze", "ABCD");
			HandleData.UserName = "Bob";
			Database.Instance.SetUsername();
		});
		// With no server the remove request fails and the info file keeps its code.
		TestGame.Run("click REMOVE0", "wait 0.5", "click APPLY", "wait 1");
		Assert.Equal("ErrorPopup", CurrentPopup);
		Assert.Equal("Continue", Text("ERROR_BUTTON"));
		TestGame.Run("click ERROR", "wait 0.5");
		Assert.Equal("Maze\nABCD", Info(data, 0));
		
		TestGame.Run("click LEVEL0", "wait 3");
		TestPlay();
		TestGame.Run("click PUBLISH", "wait 1");
		Assert.Equal("ErrorPopup", CurrentPopup);
		Assert.Equal("Back to editor", Text("ERROR_BUTTON"));
		TestGame.Run("click ERROR", "wait 0.5");
		Assert.False(Editor.PublishMode);
		Assert.Equal(GameManager.GameState.EDITOR, GameManager.Instance.CurrentGameState);
	}
	
	#endregion
	#region rules
	
	/// <summary>
	/// A new level takes the first free slot, the list follows the slot order, and saving a
	/// published level keeps its code line.
	/// </summary>
	[Fact]
	public void SaveSlotFiles()
	{
		// Slot 1 is left free between the two seeded levels.
		Open(false, () =>
		{
			Seed(0, "A", null);
			Seed(2, "C", "ABCD");
		});
		Assert.Equal("A", Text("NAME0"));
		Assert.Equal("C", Text("NAME1"));
		Assert.StartsWith("Code: ABCD", Text("INFO1"));
		
		NewLevel(2);
		TestGame.Run("click textField");
		GameScene.Type("B\n");
		TestGame.Run("click back", "wait 1", "click SAVE", "wait 3");
		// The new level takes the free slot 1, not slot 3.
		Assert.Equal("B", Info(data, 1));
		Assert.Equal(LevelData.ConvertLevelToTextAsset(LevelData.FloorObjectsLayer, LevelData.LevelObjectsLayer, LevelData.LevelObjectsRotation),
			File.ReadAllText(Path.Combine(data, "Levels", "level1.txt")));
		Assert.Equal("B", Text("NAME1"));
		Assert.Equal("C", Text("NAME2"));
		
		TestGame.Run("click LEVEL2", "wait 3");
		TestGame.Run("click textField");
		// The backspace removes "C" before "D" is typed; the code line must survive the save.
		GameScene.Type("\bD\n");
		TestGame.Run("click back", "wait 1", "click SAVE", "wait 3");
		Assert.Equal("D\nABCD", Info(data, 2));
	}
	
	/// <summary>
	/// Publish follows the typed name every frame: only a name with a visible character that is
	/// not a placeholder can be published.
	/// </summary>
	[Fact]
	public void TestCompletePopupNameRules()
	{
		Open(false);
		NewLevel(2);
		TestPlay();
		// PUBLISH is found as a GUIQuad so MouseTouch can report whether it takes a touch at its
		// own position.
		GUIQuad publish = GameScene.VisibleObjects().Find(o => o.name == "PUBLISH" && o.GetComponent<GUIQuad>() != null).GetComponent<GUIQuad>();
		Func<bool> touchable = () => publish.MouseTouch(publish.transform.position);
		Assert.Equal("Type to change name", Editor.LevelName);
		Assert.False(touchable());
		GameScene.Type("   ");
		Assert.Equal("   ", Editor.LevelName);
		Assert.False(touchable());
		// Two backspaces leave one space, and "B" makes " B", which has a visible character.
		GameScene.Type("\b\bB");
		Assert.True(touchable());
		// Removes "B" and the remaining space, leaving an empty name.
		GameScene.Type("\b\b");
		Assert.Equal(string.Empty, Editor.LevelName);
		Assert.False(touchable());
	}
	
	/// <summary>
	/// Only the level being edited is reused on the server: a new level opened after a published
	/// one gets its own code and leaves the other there.
	/// </summary>
	[Fact]
	public void OpenIDsReuse()
	{
		string code = null;
		// code is set inside the callback, which runs during Open, so it is known afterwards.
		Open(true, () => Seed(0, "Maze", code = BobPublished("Maze", Template(3))));
		TestGame.Run("click LEVEL0", "wait 3");
		// Opening a published level puts its code in OpenIDs; quitting and making a new level
		// clears it.
		Assert.Equal(new List<string> { code }, HandleData.OpenIDs);
		TestGame.Run("click back", "wait 1", "click QUIT", "wait 3");
		
		NewLevel(2);
		Assert.Empty(HandleData.OpenIDs);
		TestGame.Run("click textField");
		GameScene.Type("New\n");
		TestPlay();
		TestGame.Run("click PUBLISH");
		Assert.True(Until(() => CurrentPopup == "PublishPopup"));
		Assert.NotEqual(code, Text("PUBLISH_CODE"));
		// Bob's first level is still on the server under its old code and name.
		Assert.Equal("Maze", new ServerLevel(TestGame.Post(server, "request_level", "level_id", code)).LevelName);
		// The new level took slot 1 and saved its own code.
		Assert.Equal("New\n" + Text("PUBLISH_CODE"), Info(data, 1));
	}
	
	#endregion
}
