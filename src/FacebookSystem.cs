using UnityEngine;
using SocialService;
public class FacebookSystem : MonoBehaviour
{
	
	private bool	postImage;
	private bool	loggedIn;
	public string vowels = "aeiou";
	private string[] permissions = new string[] {"publish_stream","publish_actions","photo_upload"};
	private string message = string.Empty;
	private SocialSession session;
	
	void Start()
	{
		
	}
	
	
	
	/// <summary>
	/// A message queued before login is posted once login succeeds. It is then cleared so it is
	/// never sent twice. postImage chooses an image post or a text post.
	/// </summary>
	private void OnEventFacebookLogin( )
	{
		if (message != string.Empty) 
		{
			if( postImage )
			{
				PostImage(message);
			}
			else
			{
				PostMessage(message);
			}	
			message = string.Empty;
		}
	}
	
	/// <summary>
	/// A failed login drops the queued message instead of keeping it for the next attempt.
	/// </summary>
	private void OnEventFacebookLoginFailed( string error )
	{
		message = string.Empty;
	}
	
	/// <summary>
	/// Opens the session with the social service. A successful login is recorded before
	/// OnEventFacebookLogin sends the queued message.
	/// </summary>
	public void Init()
	{
		session = new SocialSession();
		session.LoginSucceeded += delegate { loggedIn = true; };
		session.LoginSucceeded += OnEventFacebookLogin;
		session.LoginFailed += OnEventFacebookLoginFailed;
	}
	
	
	void completionHandler(string error, object result)
	{
		if (error != null)
		{
			Debug.LogWarning("Facebook post failed: " + error);
		}
		else
		{
			Debug.Log("Facebook post sent");
		}
	}
	
	
	void PostMessage(string _message)
	{
		session.PostMessage(_message, completionHandler);
	}
	
	void PostImage(string _message)
	{
		// The image is meant to be a screenshot of the game. The engine stand-in draws nothing and
		// has no screen capture, so the image sent is empty.
		session.PostImage(new byte[0], _message, completionHandler);
	}
	
	public void Login()
	{
		session.Login(permissions);
	}
	
	
	public void PostScreenshot(string postMessage)
	{
		Post(postMessage, true);
	}
	
	public void PostRating(string postMessage)
	{
		Post(postMessage, false);
	}
	
	public void PostFreeLevels(string postMessage)
	{
		Post(postMessage, false);
	}
	
	/// <summary>
	/// Queues the message. Without a login, Login runs first and the login events send or drop
	/// it. Once logged in, it goes out at once through the same path.
	/// </summary>
	private void Post(string postMessage, bool image)
	{
		message = postMessage;
		postImage = image;
		if (loggedIn)
		{
			OnEventFacebookLogin();
		}
		else
		{
			Login();
		}
	}
}
