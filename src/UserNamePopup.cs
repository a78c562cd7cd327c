/*
 * Shows a name-entry popup: the user types a name, and on Enter the name is posted to the server
 * to check whether it is already taken. Update reads keys into the "CODE" text and watches the two
 * buttons, and it ignores all input while verifyingName is set. The server reply decides what
 * follows: an error popup, a message with the buttons unlocked again, or, for a free name, storing
 * the name and then either publishing the level or opening the rating tag popup. Enable must run
 * before each showing, since it repositions the buttons for the current menu and clears the
 * verifying state.
 */
using UnityEngine;
using System.Collections;
using System;

public class UserNamePopup : Menu
{
	private GUIQuad enter;
	private GUIQuad close;
	private GUIQuad background;

	private GameObject dash;

	private GameObject userNamePopup;

	private int horizontal = 10;
	private int vertical = 2;

	private int horizontalBG = 23;
	private int verticalBG = 11;

	private WWW www;
	private WWWForm form;
	/// <summary>
	/// Used only when GlobalData.ServerURL is null; nameExistsURL is appended to it for the
	/// request.
	/// </summary>
	private string baseURL = GlobalData.ServerURL ?? "http://levels.example/php/";
	private string nameExistsURL =  "name_exists.php";

	private bool verifyingName;

	public override void Init (MenuManager _manager)
	{
		manager = _manager;

		userNamePopup = new GameObject();
		userNamePopup.name = "userNamePopup";
		userNamePopup.transform.parent = manager.PopupHolder.transform;

		// UpdateUserName appends only while the text is shorter than this, so a name holds at most
		// 15 characters.
		keyLimit = 15;

		InitPrefabs();
		UpdateScreen();

		close = InitButton(userNamePopup.transform, close, quadPrefab, new Vector3(-1.22f, -0.8f, 0f), popupItemDepth, horizontal, vertical, 1f, 1f, true, "CLOSE");
		AddText(close.transform.position, "CLOSE", "Edit mode", GlobalData.Scale(34), GUIItem.NormalTextColor, close.transform);
		
		enter = InitButton(userNamePopup.transform, enter, quadPrefab, new Vector3(1.22f, -0.8f, 0f), popupItemDepth, horizontal, vertical, 1f, 1f, true, "ENTER");
		AddText(enter.transform.position, "ENTER", "Continue", GlobalData.Scale(34), GUIItem.NormalTextColor, enter.transform);

		InitPopupBackground(userNamePopup.transform, horizontalBG, verticalBG, popupBackgroundDepth);

		GUIQuads.Add(background = GUIItem.AddBackgroundSquare(userNamePopup, 0));
		SetPositionMiddle(0.5f, 0.5f, 100f, 100f, background);
		background.Depth = backgroundDepth;

		InitTextField(userNamePopup, 1);
		textField.SetPosition(textField.transform.position + new Vector3(0f, 0.5f, 0.0f));
		textField.Depth = errorPopupItemDepth;
		AddTextFieldText();

		dash = (GameObject)Instantiate(Resources.Load("Prefabs/GUI/DashLineSmall"));
		dash.transform.position = popup.transform.position - new Vector3(0f, 0.3f, 0.5f);
		dash.transform.parent = userNamePopup.transform;

		AddText(popup.transform.position + new Vector3(0f, 1f, 0f), "ENTER_NAME", "Enter your name:", GlobalData.Scale(34), GUIItem.NormalTextColor, popup.transform);
		AddText(popup.transform.position, "EXISTS", "Already exists!", GlobalData.Scale(34), Color.red, popup.transform);
		// The "EXISTS" line doubles as the status message; it starts hidden and is shown by
		// recolouring it.
		UpdateText("EXISTS", GUIItem.NO_COLOR);
	}

	public override void Update ()
	{
		if(!verifyingName)
		{
			// Typing is read every frame, but only while no check is running, so Enter cannot
			// start a second request.
			UpdateUserName("CODE");

			enter.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));	
			close.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
			
			if(Input.GetMouseButtonUp(0))
			{
				if(enter.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth)))
				{
					CheckUserName();
				}
				
				if(close.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth)))
				{
					manager.CurrentPopup = null;
					
					LevelEditorManager.Instance.GetComponent<LevelEditorMenu>().BackToLevelEditor();
				}
			}
		}
	}

	/// <summary>
	/// Locks both buttons and sets verifyingName before sending the request; UserNameExists unlocks
	/// them on the outcomes that keep this popup open.
	/// </summary>
	private void CheckUserName()
	{
		if(GlobalData.CheckWhiteSpaces(GetText("CODE")))
		{
			verifyingName = true;

			UpdateText("EXISTS", "Verifying name...");
			UpdateText("EXISTS", GUIItem.NormalTextColor);
			
			// Lock buttons
			close.Highlight(true);
			close.Touchable = false;

			enter.Highlight(true);
			enter.Touchable = false;
			
			// Check user name
			form = new WWWForm();
			form.AddField("user_id", GetText("CODE"));
			
			www = new WWW(baseURL + nameExistsURL, form);
			StartCoroutine(UserNameExists(www));
		}
		else
		{
			UpdateText("EXISTS", Color.red);
			UpdateText("EXISTS", "Invalid username!");
		}
	}

	// Checks if the userName already exists
	private IEnumerator UserNameExists(WWW _www)
	{	
		// Waits until the request finishes; a transport error goes to the error popup, otherwise
		// the reply body is read as an integer.
		yield return _www;

		if(_www.error == null)
		{
			int nameCheck = 0;
			// Check if the output can be parsed, no internet connection will be caught here, or when WWW download has failed
			if(Int32.TryParse(_www.text, out nameCheck))
			{
				// A body of "1" (or any larger number) means the name is taken; "0" or below means
				// it is free.
				if(nameCheck >= 1)
				{
					UpdateText("EXISTS", Color.red);
					UpdateText("EXISTS", "Already exists!");

					verifyingName = false;

					close.Highlight(false);
					close.Touchable = true;
					
					enter.Highlight(false);
					enter.Touchable = true;

				}
				else
				{			
					// A free name leaves verifyingName set, because another popup takes over;
					// Enable clears it again next time.
					if(manager.CurrentMenuName == "LevelEditorMenu")
					{
						PublishLevel();
					}
					else
					{
						RateLevel();
					}
				}
			}
			else
			{
				// A body that is not an integer is shown as a lost connection, and the user may
				// retry.
				UpdateText("EXISTS", Color.red);
				UpdateText("EXISTS", "No connection");

				verifyingName = false;

				close.Highlight(false);
				close.Touchable = true;
				
				enter.Highlight(false);
				enter.Touchable = true;
			}
		}
		else
		{
			// Whops... no internet connection
			Debug.LogError(_www.error);
			// The current popup is set to the ErrorPopup before its error is set and it is
			// enabled.
			manager.CurrentPopup = GetComponent<ErrorPopup>();
			((ErrorPopup)manager.CurrentPopup).SetError(ErrorPopup.Error.NO_INTERNET);
			
			manager.CurrentPopup.Enable();
		}
	}

	private void RateLevel()
	{
		HandleData.UserName = GetText("CODE");
		Database.Instance.SetUsername();

		// TAG POPUP
		MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<RateTagPopup>();
		MenuManager.Instance.CurrentPopup.Enable();
	}

	// Enters the username in the database and uploads the level
	private void PublishLevel()
	{
		// Set user name and upload level
		HandleData.UserName = GetText("CODE");
		Database.Instance.SetUsername();
		
		// The cast holds because this method is reached only when the current menu is named
		// "LevelEditorMenu".
		Database.Instance.PublishLevel(((LevelEditorMenu)MenuManager.Instance.CurrentMenu).LevelName);

		// Show waiting popup
		manager.CurrentPopup = manager.GetComponent<WaitingPopup>();
		manager.CurrentPopup.Enable();

		// Called after Enable because WaitingPopup.Enable clears its server flag; in the other
		// order the waiting popup would close at once.
		manager.GetComponent<WaitingPopup>().PublishLevel();
	}

	public void UpdateUserName(string id)
	{
		for (int i = 0; i < Input.inputString.Length; i++)
		{
			// Several characters can arrive in one frame, so each is handled in order; for example
			// "ab" followed by a backspace leaves "a".
			c = Input.inputString[i];
			
			if (c == '\b')
			{
				// Cut string
				if (GetTextLength(id) > 0)
				{
					UpdateText(id, GetText(id).Substring(0, GetTextLength(id) - 1));
				}
			}
			else 
			if (c == '\n' || c == '\r')
			{
				// Return or Enter works like the ENTER button.
				CheckUserName();
			}
			else
			if(GlobalData.CheckChar(c))
			{
				if(GetText(id).Length < keyLimit)
				UpdateText(id, GetText(id) + c);
			}
		}
	}

	public override void Enable ()
	{
		dash.SetActive(true);
		base.Enable();
		
		verifyingName = false;
		UpdateText("EXISTS", GUIItem.NO_COLOR);

		UpdateScreen();
		// Buttons are first recentred, then offset below, so repeated Enable calls do not stack
		// the offsets.
		enter.transform.position = SetPositionMiddle(0.5f, 0.5f, 1f, 1f, enter);
		close.transform.position = SetPositionMiddle(0.5f, 0.5f, 1f, 1f, close);

		// Set position
		if(GlobalData.AdsEnabled)
		{
			userNamePopup.transform.position = new Vector3(0f, GlobalData.CAMERA_LITE_OFFSET, 0f);
		}
		else
		{
			userNamePopup.transform.position = Vector3.zero;
		}

		// Set buttons
		if(manager.CurrentMenuName == "LevelEditorMenu")
		{
			enter.SetPosition(enter.transform.position + new Vector3(1.22f, -0.8f, 0f));
			close.SetPosition(close.transform.position + new Vector3(-1.22f, -0.8f, 0f));
		}
		else
		{
			// Outside the level editor only ENTER is shown, centred; with ads enabled the camera
			// offset is also subtracted from its height.
			enter.SetPosition(enter.transform.position + new Vector3(0, GlobalData.AdsEnabled ? -0.8f - GlobalData.CAMERA_LITE_OFFSET : -0.8f, 0f));
			close.Disable();
		}

		// Set depths
		enter.Depth = errorPopupItemDepth;
		close.Depth = errorPopupItemDepth;

		// Set bounds
		enter.SetBoundsScale(new Vector3(horizontal + 2, vertical + 2, 1f));
		// Touch bounds are 12 by 4, two units larger than the 10 by 2 button in each direction.
		close.SetBoundsScale(new Vector3(horizontal + 2, vertical + 2, 1f));

		UpdateText("CLOSE", close.transform.position);
		UpdateText("ENTER", enter.transform.position);
	}

	public override void Disable ()
	{
		dash.SetActive(false);
		base.Disable();
	}
}
