using System.Collections.Specialized;
using SocialService;
using Xunit;

public class FacebookPostTests
{
	/// <summary>
	/// MessagePopup's buy message, "Unlock with a facebook post", "Post message": the social
	/// service receives the text, and the free levels and their credits are kept.
	/// </summary>
	[Fact]
	public void FreeLevelsPostReachesTheSocialServiceAndAddsCredits()
	{
		LevelServer.Server server = new LevelServer.Server(LevelServer.Server.FreePort());
		server.Start();
		try
		{
			server.Answer("save_level", new NameValueCollection { { "user_id", "ann" }, { "level_name", "One" },
				{ "level_data", System.IO.File.ReadAllText("Resources/Levels/level1.txt") }, { "level_id", "" } });
			TestGame.Start(server.URL);
			TestGame.Run("wait 4", "click Shared", "wait 3");
			// The full version never runs out of credits; this player has none left.
			HandleData.SharedUnlocked = false;
			HandleData.SharedCredits = 0;
			int posts = SocialSession.Posts.Count;
			
			TestGame.Run("click playIcon", "click SOCIAL_UNLOCKS", "click APPLY");
			
			Assert.Equal(posts + 1, SocialSession.Posts.Count);
			Assert.False(string.IsNullOrEmpty(SocialSession.Posts[posts].Message));
			Assert.True(HandleData.FreeSocialLevels);
			Assert.Equal(GlobalData.SOCIAL_POST_CREDITS, HandleData.SharedCredits);
		}
		finally
		{
			server.Stop();
		}
	}
}
