/*
 * Reports progress to the platform's social service through Unity's Social API. A static flag
 * gates every public method: when it is false, each one logs a warning and returns.
 * CheckAchievements reads counters from HandleData and reports every threshold already reached,
 * and UpdateScore sends HandleData.Score to one leaderboard. The outcomes of these asynchronous
 * calls are only logged.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class Achievements
{
	/// <summary>
	/// Written only by Login; CheckAchievements and UpdateScore read it and stop early while it is
	/// false.
	/// </summary>
	static bool socialPlatformEnabled = false;
	
	public static void Login()
	{
		
		socialPlatformEnabled = false;
		if( GlobalData.isLiteVersion )
		{
			socialPlatformEnabled = false;
		}
		
		if (socialPlatformEnabled == false)
		{
			Debug.LogWarning("this platform does not support social features (or it has been disabled)");
			return;
		}
		
		// Authentication runs asynchronously, and the callback only logs the outcome and the
		// user's name, id and underage flag.
		Social.localUser.Authenticate(success => {
			if(success)
			{
				Debug.Log ("Authentication successful");
				
				string userInfo = "Username: " + Social.localUser.userName + 
					"\nUser ID: " + Social.localUser.id + 
						"\nIsUnderage: " + Social.localUser.underage;
				Debug.Log (userInfo);
			}
			else
				Debug.Log ("Authentication failed");
		});
	}
	
	public static void CheckAchievements()
	{
		
		if (socialPlatformEnabled == false)
		{
			Debug.LogWarning("this platform does not support social features (or it has been disabled)");
			return;
		}
		
		// The checks are independent, not else-if, so every threshold reached is reported on each
		// call: with 30 levels played, the 5, 10 and 25 achievements are all sent again. The
		// LevelsPlayedCount getter recomputes its value on each of these reads.
		if( HandleData.LevelsPlayedCount >= 5 )
		{
			AchievementComplete("grp.Achievement_Levels_5");
		}
		
		if( HandleData.LevelsPlayedCount >= 10 )
		{
			AchievementComplete("grp.Achievement_Levels_10");
		}
		
		if( HandleData.LevelsPlayedCount >= 25 )
		{
			AchievementComplete("grp.Achievement_Levels_25");
		}
		
		if( HandleData.LevelsPlayedCount >= 50 )
		{
			AchievementComplete("grp.Achievement_Levels_50");
		}
		
		if( HandleData.LevelsPlayedCount >= 75 )
		{
			AchievementComplete("grp.Achievement_Levels_75");
		}
		
		if( HandleData.LevelsPlayedCount >= 100 )
		{
			AchievementComplete("grp.Achievement_Levels_100");
		}
		
		if( HandleData.Score >= 100 )
		{
			AchievementComplete("grp.Achievement_Score_100");
		}
		
		if( HandleData.Score >= 500 )
		{
			AchievementComplete("grp.Achievement_Score_500");
		}
		
		if( HandleData.Score >= 1000 )
		{
			AchievementComplete("grp.Achievement_Score_1000");
		}
		
		if( HandleData.TotalTaps >= 100 )
		{
			AchievementComplete("grp.Achievement_Taps_100");
		}
		
		if( HandleData.TotalTaps >= 500 )
		{
			AchievementComplete("grp.Achievement_Taps_500");
		}
		
		if( HandleData.TotalTaps >= 1000 )
		{
			AchievementComplete("grp.Achievement_Taps_1000");
		}
		
		if( HandleData.LevelsPublished >= 1 )
		{
			AchievementComplete("grp.Achievement_Published_1");
		}
		
		if( HandleData.LevelsPublished >= 5 )
		{
			AchievementComplete("grp.Achievement_Published_5");
		}
		
		if( HandleData.LevelsPublished >= 10 )
		{
			AchievementComplete("grp.Achievement_Published_10");
		}
		
		if( HandleData.TotalDownloads >= 10 )
		{
			AchievementComplete("grp.Achievement_Shared_10");
		}
		
		if( HandleData.TotalDownloads >= 100 )
		{
			AchievementComplete("grp.Achievement_Shared_100");
		}
	}
	
	public static void UpdateScore()
	{
		
		if (socialPlatformEnabled == false)
		{
			Debug.LogWarning("this platform does not support social features (or it has been disabled)");
			return;
		}
		
		// Score includes download totals as well as medal points; see HandleData.Score.
		Social.ReportScore( HandleData.Score, "grp.Leaderboard_Total_Points", success => {
			Debug.Log(success ? "Reported score successfully" : "Failed to report score");
		});
	}
	
	static void AchievementComplete( string id )
	{
		// Progress 100 marks the achievement as fully complete, and CheckAchievements repeats this
		// report on every call.
		Social.ReportProgress( id, 100.0f, success => {
			Debug.Log(success ? "Achievement reported successfully" : "Failed to report achievement");
	});
		
	}
}
