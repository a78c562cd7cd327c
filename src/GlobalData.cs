/*
 * Holds game-wide constants, mutable settings flags and helpers for text input and camera
 * geometry. SetResolution caches the screen's aspect ratio and a scale relative to a 640-pixel
 * height. TopLeft and BottomRight turn an orthographic camera's size and position into world-space
 * corners, filling that cache on first use.
 */
using UnityEngine;

public class GlobalData
{
	
	
	//Lite Variables
	public static readonly float CAMERA_LITE_OFFSET = 0.39f;
	/// <summary>
	/// Read by Achievements.Login and by HandleData, which chooses the lite credits and the
	/// SaveDataLite key when it is true.
	/// </summary>
	public static bool isLiteVersion = false;
	
	/// <summary>
	/// The levels server's address (ends in "/php/"). When set before the scene is made, Database
	/// and UserNamePopup post there instead of their own addresses.
	/// </summary>
	public static string ServerURL = null;
	
	//Universal Variables
	public static readonly int GRID_SIZE = 32; //px
	public static readonly int COLUMNS = 26;
	public static readonly int ROWS = 20;
	public static readonly Vector2 INGAME_TILE_SIZE = new Vector2(.2f,.2f);
	/// <summary>
	/// World size of the grid: 0.2 × 26 = 5.2 wide and 0.2 × 20 = 4 high.
	/// </summary>
	public static readonly float WIDTH = INGAME_TILE_SIZE.x*COLUMNS;
	public static readonly float HEIGHT = INGAME_TILE_SIZE.y*ROWS;
	public static readonly float TRANSITION_TIME = 0.4f;
	public static readonly float LEVEL_NAME_TIME = 1.65f;
	public static readonly float INPUT_HOLD_TIME = 0.28f;
	public static readonly float BALL_DEFAULT_SPEED = 1.1f;
	public static readonly float BALL_SLOW_SPEED = 0.8f;
	public static readonly int	MAX_ACTIVE_BALLS = 2;
	public static readonly int	MAX_DEATHS_BEFORE_SLOWDOWN = 4;
	public static readonly int	NUMBER_OF_TAGS = 8;
	public static readonly int NUM_STARS = 5;
	/// <summary>
	/// Default for HandleData's shared credits; in the lite version HandleData.Init replaces it
	/// with SHARED_CREDITS_LITE before the saved value is loaded.
	/// </summary>
	public static readonly int SHARED_CREDITS = 99999;
	public static readonly int SHARED_CREDITS_LITE = 5;
	
	public static readonly int SOCIAL_POST_CREDITS = 15;
	
	public static readonly int INTERSTITIAL_FREQUENCY = 1;
	public static bool MusicEnabled = true;
	public static bool SoundEnabled = true;
	public static bool AdsEnabled = false;
	public static int LevelsPlayedSinceLastAd = 0;
	
	public static float scale_factor;
	public static float screen_resolution;
	
	public static readonly string IOS_BUY_URL = "http://itunes.apple.com/app/ichi/id507985242?ls=1&mt=8";
	public static readonly string IOS_GIFT_URL = "http://itunes.apple.com/app/ichi/id507985242?ls=1&mt=8";
	public static readonly string ANDROID_BUY_URL = "https://play.google.com/store/apps/details?id=com.gartevia.ichi";
	public static readonly string ANDROID_GIFT_URL = "http://www.amazon.com/GarteVia-Ichi/dp/B008EL4YX6/ref=sr_1_1?s=mobile-apps&ie=UTF8&qid=1344537432&sr=1-1";
	
	public static bool CheckChar( char c )
	{
		// Accepts letters, digits, punctuation and whitespace, then rejects single quote, double
		// quote, backslash and slash, so 'a' and ',' pass while '/' and symbols such as '+' fail.
		if( char.IsLetter(c) || char.IsNumber(c) || char.IsPunctuation(c) || char.IsWhiteSpace(c) )
		{
			if( c != '\'' && c != '"' && c != '\\' && c != '/' )
			{
				return true;
			}
		}
		return false;
	}
	
	public static bool CheckWhiteSpaces( string text )
	{
		// Only the space character is removed, so "   " returns false while a tab alone returns
		// true.
		text = text.Replace(" ", string.Empty);
		
		if( text.Length > 0 )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public static int Scale( int size )
	{
		return size;
	}
	
	public static void SetResolution()
	{
		screen_resolution = (float)Screen.width/(float)Screen.height;
		// For example, a 960 × 640 screen gives an aspect of 1.5 and a scale factor of 1.0.
		scale_factor = Screen.height / 640.0f;
	}
	
	public static Vector2 TopLeft( float orthographicSize, float x, float y )
	{
		// Computed lazily on first use, here and in BottomRight.
		if (screen_resolution == 0f)
			SetResolution();
		// orthographicSize is half the view height, so half the width is size × aspect; with size
		// 2, aspect 1.5 and x = y = 0 this gives (-3, 2), and BottomRight gives (3, -2).
		return new Vector2(-(orthographicSize*screen_resolution)+x,orthographicSize+y);
	}
	
	public static Vector2 BottomRight( float orthographicSize, float x, float y )
	{
		if (screen_resolution == 0f)
			SetResolution();
		return new Vector2((orthographicSize*screen_resolution)+x,(-orthographicSize)+y);
	}
	
	public static Vector2 ScreenSize( float orthographicSize, float x, float y )
	{
		// Bottom-right minus top-left makes y negative: the example above gives (6, -4).
		return BottomRight(orthographicSize,x,y) - TopLeft(orthographicSize,x,y);
	}
}
