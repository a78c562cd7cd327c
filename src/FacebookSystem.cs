using UnityEngine;
public class FacebookSystem : MonoBehaviour
{
	
	private bool	postImage;
	private bool	loggedIn;
	public string vowels = "aeiou";
	private string[] permissions = new string[] {"publish_stream","publish_actions","photo_upload"};
	private string message = string.Empty;
	
	public FacebookSystem()
	{
	}
	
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
	
	public void Init()
	{
	}
	
	
	void completionHandler(string error, object result)
	{
			
	}
	
	
	void PostMessage(string _message)
	{
		
	}
	
	void PostImage(string _message)
	{
		
	}
	
	public void Login()
	{
		
	}
	
	
	public void PostScreenshot(string postMessage)
	{
		
	}
	
	public void PostRating(string postMessage)
	{
		
	}
	
	public void PostFreeLevels(string postMessage)
	{
		
	}
}
