/*
 * Drives the shared-levels screens end to end. Each test seeds the loopback levels server through
 * TestGame.Post (save_level, rate_level, download_level), starts the game against it, then clicks,
 * types and waits through TestGame.Run. It checks the text that show returns, MenuManager's
 * current menu and popup, HandleData's saved fields and what the server stores. The server is
 * built per test instance, started in the constructor and stopped in Dispose, so every test begins
 * with an empty store. The codes Publish returns are the keys later used for rating, downloads and
 * Stored lookups.
 */
using System;
using System.Text;
using Xunit;

/// <summary>
/// Shared levels: browsing, searching, playing and rating the levels of the levels server
/// stand-in (on a free loopback port), and the shared stats of the main menu. Played through the
/// host's commands; levels are seeded by posting them to the stand-in as the game does.
/// </summary>
public class SharedLevelsTests : IDisposable
{
	/// <summary>
	/// The port comes from Server.FreePort. Tests reach this same instance through TestGame.Post,
	/// and the game reaches it through server.URL.
	/// </summary>
	LevelServer.Server server = new LevelServer.Server(LevelServer.Server.FreePort());
	
	/// <summary>
	/// xUnit builds a new instance for each test and calls Dispose when the test ends, so each test
	/// gets its own running server.
	/// </summary>
	public SharedLevelsTests() { server.Start(); }
	public void Dispose() { server.Stop(); }
	
	#region helpers
	
	/// <summary>
	/// A level cleared at once: the ball, heading east, meets the only ring four cells on.
	/// </summary>
	static string LevelText()
	{
		StringBuilder text = new StringBuilder();
		// Builds three blocks of GlobalData.ROWS lines, each line ending in a newline. The first
		// block's only non-dot row is index 4, the second block's only non-zero row is also index
		// 4, and the third block is all zeros.
		for (int r = 0; r < GlobalData.ROWS; r++) text.Append(r == 4 ? ".W.B...O..W..............." : new string('.', GlobalData.COLUMNS)).Append('\n');
		for (int r = 0; r < GlobalData.ROWS; r++) text.Append(r == 4 ? "00010000000000000000000000" : new string('0', GlobalData.COLUMNS)).Append('\n');
		for (int r = 0; r < GlobalData.ROWS; r++) text.Append(new string('0', GlobalData.COLUMNS)).Append('\n');
		return text.ToString();
	}
	
	string Publish(string user, string name)
	{
		// Sends the same save_level request the game sends. Callers treat the reply as the new
		// level's code and pass it back as level_id.
		return TestGame.Post(server, "save_level", "user_id", user, "level_name", name, "level_data", LevelText());
	}
	
	void Rate(string user, string code, int rating, int tag1, int tag2)
	{
		// Every value goes over as a string. The tests pass -1 for tag2 when only one tag is
		// given, and the rating test reads that -1 back from the store.
		TestGame.Post(server, "rate_level", "user_id", user, "level_id", code, "rating", rating.ToString(), "tag1", tag1.ToString(), "tag2", tag2.ToString());
	}
	
	/// <summary>
	/// What the stand-in keeps of a level: code, name, user, rating, downloads, tag1, tag2.
	/// </summary>
	string[] Stored(string code)
	{
		// The reply is split on newlines and read by index: [3] rating, [4] downloads, [5] tag1,
		// [6] tag2.
		return TestGame.Post(server, "request_level", "level_id", code).Split('\n');
	}
	
	/// <summary>
	/// Starts the game on the stand-in, as a player whose saved name is the given one (none when null).
	/// </summary>
	string Start(string name = null)
	{
		// The value the first start returns is handed to the second start, so both runs use the
		// same data.
		string data = TestGame.Start(server.URL);
		if (name != null)
		{
			// The save is readable once the game has started.
			TestGame.Run("wait 1");
			// The name is set between the two starts, so the restarted game picks it up as the
			// saved name. With a null name the game starts only once.
			HandleData.UserName = name;
			TestGame.Start(server.URL, data);
		}
		// The four-second wait comes before show, so the returned text is the main menu that
		// TheMainMenuShows… reads for NUM_SHARED and the plays message.
		return TestGame.Run("wait 4", "show");
	}
	
	static string OpenShared()
	{
		// Returns the screen two seconds after Shared is clicked. The list shown first is the
		// Newest tab, as the first test checks with Latest.
		return TestGame.Run("click Shared", "wait 2", "show");
	}
	
	/// <summary>
	/// Plays the previewed level to its end: a tap starts the ball, which takes the ring.
	/// </summary>
	static string PlayToEnd()
	{
		// Without a saved name this ends in UserNamePopup. With a name it ends in RateTagPopup,
		// unless that player rated the level before, in which case it goes straight back to
		// SharedLevelsMenu.
		return TestGame.Run("click playIcon", "wait 4", "key Space", "wait 4", "show");
	}
	
	/// <summary>
	/// Read fresh from MenuManager.Instance on each use. string.Empty means no popup is open.
	/// </summary>
	static string CurrentPopup { get { return MenuManager.Instance.CurrentPopupName; } }
	static string CurrentMenu { get { return MenuManager.Instance.CurrentMenuName; } }
	
	#endregion
	#region shared levels menu
	
	[Fact]
	public void TheTabsListNewestPopularBestRatedLastPlayedAndSearch()
	{
		// Published in this order, so Latest is the newest. The three downloads make Played a lot
		// the most popular, and one five-star rating makes Well rated the best rated.
		string popular = Publish("ann", "Played a lot");
		string rated = Publish("ann", "Well rated");
		Publish("ann", "Latest");
		for (int i = 0; i < 3; i++) TestGame.Post(server, "download_level", "level_id", popular);
		Rate("cat", rated, 5, 0, -1);
		Start();
		
		string shown = OpenShared();
		foreach (string tab in new[] { "Newest", "Popular", "Best Rated", "Last Played", "Search" })
			Assert.Contains("text " + tab + ": " + tab + "\n", shown);
		Assert.Contains("text LevelName: Latest\n", shown);
		// The three published levels all fit on the first page.
		Assert.Contains("thumbnail x3", shown);
		Assert.Contains("text LevelName: Played a lot\n", TestGame.Run("click Popular", "wait 1", "show"));
		Assert.Contains("text LevelName: Well rated\n", TestGame.Run("click Best Rated", "wait 1", "show"));
		// Nothing played yet: an empty list, and no error.
		shown = TestGame.Run("click Last Played", "wait 1", "show");
		Assert.DoesNotContain("thumbnail", shown);
		Assert.Equal(string.Empty, CurrentPopup);
		// Search opens CodePopup instead of loading a list.
		TestGame.Run("click Search", "wait 1");
		Assert.Equal("CodePopup", CurrentPopup);
	}
	
	[Fact]
	public void TenLevelsAPageAndTheArrowsTurnThePages()
	{
		// Twelve levels with ten to a page, newest first. Page one holds Level 11 down to Level 2,
		// and page two holds Level 1 and Level 0.
		for (int i = 0; i < 12; i++) Publish("ann", "Level " + i);
		Start();
		
		string shown = OpenShared();
		// The trailing comma keeps x10 from matching a longer count such as x100.
		Assert.Contains("thumbnail x10,", shown);
		Assert.Contains("text LevelName: Level 11\n", shown);
		Assert.Contains("arrowRight", shown);
		Assert.DoesNotContain("arrowLeft", shown);
		
		shown = TestGame.Run("click arrowRight", "wait 1", "show");
		Assert.Contains("thumbnail x2,", shown);
		Assert.Contains("text LevelName: Level 1\n", shown);
		Assert.Contains("arrowLeft", shown);
		Assert.DoesNotContain("arrowRight", shown);
		
		shown = TestGame.Run("click arrowLeft", "wait 1", "show");
		Assert.Contains("thumbnail x10,", shown);
		Assert.Contains("text LevelName: Level 11\n", shown);
		Assert.DoesNotContain("arrowLeft", shown);
	}
	
	[Fact]
	public void ThePreviewShowsNameAuthorStarsDownloadsAndTags()
	{
		// Both raters give 4, so four stars are lit. The tag pairs are 2,5 and 5,2, and 2 is
		// TagFun as the rating test stores it, so the preview lists TagFun then TagPuzzle either
		// way.
		string rated = Publish("ann", "Rated");
		Publish("dan", "Plain");
		Rate("cat", rated, 4, 2, 5);
		Rate("eve", rated, 4, 5, 2);
		for (int i = 0; i < 3; i++) TestGame.Post(server, "download_level", "level_id", rated);
		Start();
		
		string shown = OpenShared();
		// Plain was published last, so it is the level previewed when the menu opens: zero
		// downloads and no tags.
		Assert.Contains("text LevelName: Plain\ntext By: By:\ntext UserName: dan\ntext Downloads: 0\n", shown);
		// Only the rated level's thumbnail has stars lit.
		Assert.Contains("StarFull x4,", shown);
		Assert.DoesNotContain("TagFun", shown);
		
		// The second thumbnail on the page is Rated.
		shown = TestGame.Run("click thumbnail 1", "wait 1", "show");
		Assert.Contains("text LevelName: Rated\ntext By: By:\ntext UserName: ann\ntext Downloads: 3\n", shown);
		// Four stars lit in the preview and four under the thumbnail.
		Assert.Contains("StarFull x8,", shown);
		Assert.Contains("TagFun, TagPuzzle", shown);
	}
	
	[Fact]
	public void APreviewClickWithNoLevelSelectedStartsNothing()
	{
		Publish("ann", "Alpha");
		Start();
		OpenShared();
		
		// Empty space beside the grid, then the preview.
		TestGame.Run("click 20 380", "wait 1", "click playIcon", "wait 2");
		// With nothing selected, play does nothing: no exception and the menu unchanged. Only
		// after a thumbnail is clicked does play open InGameMenu.
		Assert.Empty(UnityEngine.Engine.Exceptions);
		Assert.Equal("SharedLevelsMenu", CurrentMenu);
		Assert.Contains("text LevelName: Alpha\n", TestGame.Run("click thumbnail", "wait 1", "show"));
		TestGame.Run("click playIcon", "wait 4");
		Assert.Equal("InGameMenu", CurrentMenu);
	}
	
	[Fact]
	public void AnEmptyListShowsNotFound()
	{
		// Nothing is published, so the list is empty. Dismissing this error keeps the player on
		// SharedLevelsMenu, unlike the no-server error, which returns to MainMenu.
		Start();
		
		string shown = OpenShared();
		Assert.Equal("ErrorPopup", CurrentPopup);
		Assert.Contains("text ERROR: User or level was not found\n", shown);
		Assert.DoesNotContain("thumbnail", shown);
		TestGame.Run("click ERROR", "wait 1");
		Assert.Equal(string.Empty, CurrentPopup);
		Assert.Equal("SharedLevelsMenu", CurrentMenu);
	}
	
	#endregion
	#region search
	
	[Fact]
	public void SearchFindsALevelByCodeAndTheLevelsOfAUser()
	{
		Publish("ann", "Alpha");
		string beta = Publish("bob", "Beta");
		Publish("ann", "Gamma");
		Start();
		OpenShared();
		
		// A code in any case, a slip taken back, Enter.
		TestGame.Run("click Search", "wait 1", "type " + beta.ToLower() + "x\\b\\n", "wait 1");
		// In the type command, \b is a backspace and \n is Enter. The lowered code still finds
		// Beta, with no popup left open.
		string shown = TestGame.Run("show");
		Assert.Equal(string.Empty, CurrentPopup);
		// A thumbnail followed directly by a comma means exactly one, with no count.
		Assert.Contains("thumbnail,", shown);
		Assert.Contains("text LevelName: Beta\n", shown);
		
		// Search again: the code typed away, a user name, the Search button.
		shown = TestGame.Run("click Search", "wait 1", "type \\b\\b\\b\\bann", "show");
		Assert.Contains("text CODE: ann\n", shown);
		shown = TestGame.Run("click SEARCH", "wait 1", "show");
		// A user name brings back that user's two levels, newest first.
		Assert.Contains("thumbnail x2,", shown);
		Assert.Contains("text LevelName: Gamma\n", shown);
		Assert.Contains("text UserName: ann\n", shown);
	}
	
	[Fact]
	public void SearchLeftWithoutACodeLoadsNothingAndLeavesTheTabsWorking()
	{
		Publish("ann", "Alpha");
		Start();
		OpenShared();
		
		// Search closed with no code, and the menu opened again on that tab.
		TestGame.Run("click Search", "wait 1", "click CLOSE", "wait 1", "click back", "wait 3", "click Shared", "wait 3");
		Assert.Equal("SharedLevelsMenu", CurrentMenu);
		// No loadIcon shows once the menu is reopened after the search closed empty, and the
		// Newest tab still loads.
		Assert.DoesNotContain("loadIcon", TestGame.Run("show"));
		Assert.Contains("text LevelName: Alpha\n", TestGame.Run("click Newest", "wait 1", "show"));
	}
	
	#endregion
	#region play a shared level
	
	[Fact]
	public void PlayingSpendsACreditAndShowsTheCode()
	{
		string code = Publish("ann", "Alpha");
		Start("bob");
		OpenShared();
		// The credit fields are set after the menu opens, so the credit given when Shared opens
		// (see ACreditIsGiven…) does not change them.
		HandleData.SharedUnlocked = false;
		HandleData.SharedCredits = 2;
		
		string shown = TestGame.Run("click playIcon", "wait 4", "show");
		Assert.Equal("InGameMenu", CurrentMenu);
		Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
		Assert.Contains("text LEVEL_CODE: [" + code + "]\n", shown);
		// Two credits become one, because shared levels are not unlocked.
		Assert.Equal(1, HandleData.SharedCredits);
		// Another player's level: its download counted.
		Assert.Equal("1", Stored(code)[4]);
	}
	
	[Fact]
	public void WithoutCreditsTheBuyMessageShowsAndItsUnlockUnlocksNothingUnpaid()
	{
		Publish("ann", "Alpha");
		Start();
		OpenShared();
		HandleData.SharedUnlocked = false;
		HandleData.SharedCredits = 0;
		
		string shown = TestGame.Run("click playIcon", "wait 1", "show");
		Assert.Equal("MessagePopup", CurrentPopup);
		Assert.Contains("text UNLOCK_SHARED: Unlock all levels -\n", shown);
		Assert.Contains("text MESSAGE: Or, get 15 more levels for free!\n", shown);
		
		// Unlock alone leaves SharedUnlocked false and closes the popup. Only
		// CompleteProductPurchase below lets the level play, and credits stay at 0.
		TestGame.Run("click UNLOCK_SHARED", "wait 1");
		Assert.False(HandleData.SharedUnlocked);
		Assert.Equal("SharedLevelsMenu", CurrentMenu);
		Assert.Equal(string.Empty, CurrentPopup);
		
		// Paid at last: the level plays without a credit.
		GameManager.Instance.InAppPurchaseSystem.CompleteProductPurchase("inapp_sharedFREE");
		TestGame.Run("click playIcon", "wait 4");
		Assert.Equal("InGameMenu", CurrentMenu);
		Assert.Equal(0, HandleData.SharedCredits);
	}
	
	[Fact]
	public void TheLiteVersionShowsTheGiftMenuWhoseBackReturns()
	{
		Publish("ann", "Alpha");
		Start();
		// isLiteVersion is set before the menu opens. With zero credits, play then leads to
		// GiftMenu instead of the buy message.
		GlobalData.isLiteVersion = true;
		OpenShared();
		HandleData.SharedUnlocked = false;
		HandleData.SharedCredits = 0;
		
		string shown = TestGame.Run("click playIcon", "wait 2", "show");
		Assert.Equal("GiftMenu", CurrentMenu);
		Assert.Contains("GIFT_SCREEN", shown);
		shown = TestGame.Run("click back", "wait 2", "show");
		Assert.Equal("SharedLevelsMenu", CurrentMenu);
		Assert.Contains("text LevelName: Alpha\n", shown);
	}
	
	#endregion
	#region rate and tag
	
	[Fact]
	public void ANameIsRefusedWhenKnownOrEmptyAndKeptWhenFree()
	{
		Publish("ann", "Alpha");
		Start();
		OpenShared();
		
		PlayToEnd();
		Assert.Equal("UserNamePopup", CurrentPopup);
		// An empty name is invalid. ANN is refused because ann has published a level, so the check
		// matches across case, and UserName stays empty until a free name is given.
		Assert.Contains("text EXISTS: Invalid username!\n", TestGame.Run("type \\n", "wait 1", "show"));
		Assert.Contains("text EXISTS: Already exists!\n", TestGame.Run("type ANN\\n", "wait 1", "show"));
		Assert.Equal("UserNamePopup", CurrentPopup);
		Assert.Equal(string.Empty, HandleData.UserName);
		
		// Three backspaces remove ANN before bob is typed.
		TestGame.Run("type \\b\\b\\bbob\\n", "wait 1");
		Assert.Equal("RateTagPopup", CurrentPopup);
		Assert.Equal("bob", HandleData.UserName);
	}
	
	[Fact]
	public void RatingSendsStarsAndATagAndBackInTheMenuScoresAndListsTheLevel()
	{
		string code = Publish("ann", "Alpha");
		Start("bob");
		OpenShared();
		
		string shown = PlayToEnd();
		Assert.Equal("RateTagPopup", CurrentPopup);
		Assert.Contains("text LevelName: Alpha\n", shown);
		// Score is still 0 while the popup is open; the point is added after CONTINUE.
		Assert.Equal(0, HandleData.Score);
		
		// The fourth star (the first unlit one; three are lit at first), one tag.
		shown = TestGame.Run("click StarEmpty 0", "click TagFun", "click CONTINUE", "wait 3", "show");
		Assert.Equal("SharedLevelsMenu", CurrentMenu);
		Assert.Equal(1, HandleData.Score);
		Assert.Contains("text SCORE: 1\n", shown);
		string[] stored = Stored(code);
		// The store keeps rating 4, tag1 2 (TagFun) and tag2 -1 for no second tag.
		Assert.Equal(new[] { "4", "2", "-1" }, new[] { stored[3], stored[5], stored[6] });
		
		// The level just played now appears under Last Played, which was empty before any play.
		shown = TestGame.Run("click Last Played", "wait 1", "show");
		Assert.Contains("thumbnail,", shown);
		Assert.Contains("text LevelName: Alpha\n", shown);
	}
	
	[Fact]
	public void ALevelRatedBeforeSkipsTheRatingPopup()
	{
		string code = Publish("ann", "Alpha");
		// bob rates before playing, so finishing skips the popup and the stored rating stays 2.
		Rate("bob", code, 2, 1, -1);
		Start("bob");
		OpenShared();
		
		PlayToEnd();
		Assert.Equal("SharedLevelsMenu", CurrentMenu);
		Assert.Equal(string.Empty, CurrentPopup);
		Assert.Equal("2", Stored(code)[3]);
	}
	
	#endregion
	#region shared stats and no server
	
	[Fact]
	public void TheMainMenuShowsTheSharedCountAndNewPlaysOfThePlayersLevels()
	{
		string code = Publish("ann", "Alpha");
		Publish("ann", "Beta");
		Publish("bob", "Gamma");
		for (int i = 0; i < 3; i++) TestGame.Post(server, "download_level", "level_id", code);
		
		// NUM_SHARED counts all three levels on the server. The three downloads of ann's level
		// give three plays, three points and a Score of 3.
		string shown = Start("ann");
		// persistentDataPath is read right after the first start, so the restart below runs on the
		// same save.
		string data = UnityEngine.Application.persistentDataPath;
		Assert.Contains("text NUM_SHARED: 3\n", shown);
		Assert.Equal("MessagePopup", CurrentPopup);
		Assert.Contains("text MESSAGE: Your levels have been played 3 times.\\nYou earned 3 points.\n", shown);
		Assert.Equal(3, HandleData.Score);
		
		// Seen once: the next start has nothing new to tell.
		TestGame.Start(server.URL, data);
		TestGame.Run("wait 4");
		Assert.Equal(string.Empty, CurrentPopup);
	}
	
	[Fact]
	public void WithoutTheServerAnErrorLeadsBackToTheMainMenu()
	{
		// Started with no server URL, the shared count shows ??? and the Shared menu's error leads
		// back to MainMenu.
		TestGame.Start();
		Assert.Contains("text NUM_SHARED: ???\n", TestGame.Run("wait 4", "show"));
		
		string shown = OpenShared();
		Assert.Equal("ErrorPopup", CurrentPopup);
		Assert.Contains("text ERROR: Could not connect to database.\\n", shown);
		Assert.Contains("text ERROR_BUTTON: Back to menu\n", shown);
		TestGame.Run("click ERROR", "wait 2");
		Assert.Equal("MainMenu", CurrentMenu);
		Assert.Equal(string.Empty, CurrentPopup);
	}
	
	#endregion
	#region rules
	
	[Fact]
	public void PreloadLevelsFillsSlotsInListOrderAndClearsTheRest()
	{
		for (int i = 0; i < 10; i++) Publish("ann", "Level " + i);
		string first = Publish("ann", "First");
		string second = Publish("ann", "Second");
		Start();
		OpenShared();
		
		ServerLevel[] levels = new ServerLevel[10];
		// The raw load_newest_levels reply for index 0 is handed over as the code list. The wait
		// lets the ten slots fill.
		Database.Instance.PreloadLevels(TestGame.Post(server, "load_newest_levels", "index", "0"), levels);
		TestGame.Run("wait 1");
		Assert.All(levels, level => Assert.NotNull(level));
		
		// Two codes and an unknown one: the unknown gives a level without data, the rest is emptied.
		Database.Instance.PreloadLevels(second + "\n" + first + "\nZZZZ\n", levels);
		TestGame.Run("wait 1");
		// Traced: Second, First and ZZZZ fill slots 0 to 2 in that order, ZZZZ gives a level whose
		// LevelData is empty, and slots 3 to 9 become null. No popup appears, unlike the empty
		// list below.
		Assert.Equal("Second", levels[0].LevelName);
		Assert.Equal("First", levels[1].LevelName);
		Assert.Equal(string.Empty, levels[2].LevelData);
		for (int i = 3; i < 10; i++) Assert.Null(levels[i]);
		Assert.Equal(string.Empty, CurrentPopup);
		
		// No codes at all: all emptied, and "not found".
		Database.Instance.PreloadLevels(string.Empty, levels);
		TestGame.Run("wait 1");
		Assert.All(levels, level => Assert.Null(level));
		Assert.Equal("ErrorPopup", CurrentPopup);
	}
	
	[Fact]
	public void ACreditIsGivenOnceADayAtNoneAndNotSpentWhenUnlocked()
	{
		Publish("ann", "Alpha");
		Start();
		HandleData.SharedUnlocked = false;
		HandleData.SharedCredits = 0;
		// Opened with no credits and not unlocked, the menu adds one credit. After credits are set
		// back to 0, reopening adds none.
		OpenShared();
		Assert.Equal(1, HandleData.SharedCredits);
		
		HandleData.SharedCredits = 0;
		TestGame.Run("click back", "wait 2");
		OpenShared();
		Assert.Equal(0, HandleData.SharedCredits);
		
		// Once SharedUnlocked is true, play leaves all three credits unspent.
		HandleData.SharedUnlocked = true;
		HandleData.SharedCredits = 3;
		TestGame.Run("click playIcon", "wait 4");
		Assert.Equal("InGameMenu", CurrentMenu);
		Assert.Equal(3, HandleData.SharedCredits);
	}
	
	[Fact]
	public void AtMostTwoTagsAndAtLeastOneAreSent()
	{
		string code = Publish("ann", "Alpha");
		Start("bob");
		OpenShared();
		PlayToEnd();
		
		// Without a tag, Continue does nothing.
		TestGame.Run("click CONTINUE", "wait 1");
		Assert.Equal("RateTagPopup", CurrentPopup);
		
		// A third tag is refused; a tag tapped again is let go, which makes room.
		TestGame.Run("click TagDifficult", "click TagFun", "click TagLame", "click TagDifficult", "click TagRubbish", "click CONTINUE", "wait 3");
		Assert.Equal("SharedLevelsMenu", CurrentMenu);
		string[] stored = Stored(code);
		// Traced: Difficult and Fun are chosen, Lame is refused as a third tag, Difficult is let
		// go, and Rubbish takes its place. The store holds 2 for Fun and 7.
		Assert.Equal(new[] { "2", "7" }, new[] { stored[5], stored[6] });
	}
	
	[Fact]
	public void ANameNeedsMoreThanSpacesAndTakesOnlyAllowedCharactersUpToFifteen()
	{
		Publish("ann", "Alpha");
		Start();
		OpenShared();
		PlayToEnd();
		
		// GameScene.Type is called directly for plain spaces and a newline. A name of three spaces
		// is refused as invalid.
		GameScene.Type("   \n");
		Assert.Contains("text EXISTS: Invalid username!\n", TestGame.Run("wait 1", "show"));
		// Three backspaces remove the spaces. In a/b'c"d|e the slash, quote, double quote and bar
		// are dropped, leaving abcde.
		TestGame.Run("type \\b\\b\\b");
		Assert.Contains("text CODE: abcde\n", TestGame.Run("type a/b'c\"d|e", "show"));
		// A space and twelve letters are added, but input stops at fifteen characters: abcde, a
		// space and fghijklmn make 5 + 1 + 9 = 15.
		GameScene.Type(" fghijklmnopq");
		Assert.Contains("text CODE: abcde fghijklmn\n", TestGame.Run("show"));
		
		TestGame.Run("type \\n", "wait 1");
		Assert.Equal("RateTagPopup", CurrentPopup);
		Assert.Equal("abcde fghijklmn", HandleData.UserName);
	}
	
	#endregion
}
