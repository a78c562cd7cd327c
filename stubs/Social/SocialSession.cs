/*
 * Stand-in for the social service that FacebookSystem posts to (sign-in with publish permissions,
 * text posts and image posts): the service can't be had, so a session signs in here and every
 * post is kept in Posts and reported on the console instead of being published. It offers only
 * the calls FacebookSystem makes, and answers each at once.
 */
using System;
using System.Collections.Generic;

namespace SocialService
{
	/// <summary>
	/// One post the service received. Image is null for a text post.
	/// </summary>
	public class SocialPost
	{
		public readonly string Message;
		public readonly byte[] Image;
		
		public SocialPost(string message, byte[] image)
		{
			Message = message;
			Image = image;
		}
	}
	
	/// <summary>
	/// The game's session with the service. Login answers through LoginSucceeded or LoginFailed; a
	/// post answers through its completion callback with (error, result): error is null and result
	/// the kept SocialPost on success, error is the reason and result null otherwise.
	/// </summary>
	public class SocialSession
	{
		/// <summary>
		/// Every post the service received, from every session, in the order they came.
		/// </summary>
		public static readonly List<SocialPost> Posts = new List<SocialPost>();
		
		public event Action LoginSucceeded;
		public event Action<string> LoginFailed;
		
		private bool loggedIn;
		
		/// <summary>
		/// Signs in asking for the permissions. A login that asks for none is refused, since
		/// nothing could then be posted.
		/// </summary>
		public void Login(string[] permissions)
		{
			if (permissions == null || permissions.Length == 0)
			{
				Console.WriteLine("[Social] login failed: no permissions asked");
				if (LoginFailed != null) LoginFailed("no permissions asked");
				return;
			}
			loggedIn = true;
			Console.WriteLine("[Social] logged in with " + string.Join(", ", permissions));
			if (LoginSucceeded != null) LoginSucceeded();
		}
		
		public void PostMessage(string message, Action<string, object> completion)
		{
			Post(new SocialPost(message, null), completion);
		}
		
		public void PostImage(byte[] image, string message, Action<string, object> completion)
		{
			Post(new SocialPost(message, image ?? new byte[0]), completion);
		}
		
		private void Post(SocialPost post, Action<string, object> completion)
		{
			if (!loggedIn)
			{
				Console.WriteLine("[Social] post refused: not logged in");
				if (completion != null) completion("not logged in", null);
				return;
			}
			Posts.Add(post);
			Console.WriteLine("[Social] posted " + (post.Image == null ? string.Empty : "image (" + post.Image.Length + " bytes) ") + "message: " + post.Message);
			if (completion != null) completion(null, post);
		}
	}
}
