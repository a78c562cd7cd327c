/*
 * Builds one reusable popup that shows several kinds of message: download rewards, buying or
 * socially unlocking shared levels, confirming level removal, results of purchases and removals,
 * and Facebook post prompts. Init creates every quad, button and label once. Enable re-centres
 * them and resets the default texts, and each Init...Message method then hides the parts it
 * doesn't need and rewrites the labels. Update reads the current CLOSE and APPLY label texts, plus
 * the fbMessage field, to decide what a click does, so those labels also act as the popup's mode.
 * Enable must run before an Init...Message call, because it overwrites CLOSE, APPLY and RATETAG.
 */
using UnityEngine;

public class MessagePopup : Menu {
	
	
	/// <summary>
	/// Button size passed to InitButton for close and apply; their click bounds are this plus 2, so
	/// 12 by 4.
	/// </summary>
	private int		horizontal = 10, 
					vertical = 2;
	
	/// <summary>
	/// Size of the popup panel made by InitPopupBackground.
	/// </summary>
	private int		horizontalBG = 24, 
					verticalBG = 12;
	
	
	private GUIQuad	close, 
					apply,
					background, 
					points,
	                unlockShared,
	                restoreUnlocks,
	                socialUnlocks,
	                facebookIcon,
	                twitterIcon;
					
	/// <summary>
	/// Dash line prefab instance; it is a plain GameObject, so Disable and Enable toggle it by
	/// hand.
	/// </summary>
	private GameObject dash;
	
	/// <summary>
	/// scoreTotal carries the ScoreAnimation component; scoreDiff is never assigned in this class.
	/// </summary>
	private GUITextQuad scoreTotal,
	                    scoreDiff;
	
	/// <summary>
	/// Text handed to FacebookSystem when a post is applied; set by InitFacebookMessage or
	/// InitSocialMessage.
	/// </summary>
	private string postMessage;
	
	private GameObject messagePopup;
	
	/// <summary>
	/// Selects which post is made and where Cancel returns; only read while APPLY reads "Post
	/// message".
	/// </summary>
	private FacebookMessage fbMessage;
	
	private enum FacebookMessage {
		RATING,
		LEVEL,
		FREE_LEVELS
	}
	

	// Initialize the popup menu:
	public override void Init(MenuManager _manager) {
		manager = _manager;
		
		// Create a new empty gameobject and set it as parent of the popup buttons:
		messagePopup = new GameObject(); messagePopup.name = "messagePopup"; messagePopup.transform.parent = manager.PopupHolder.transform;
		
		// Runs before any quad is built, since the buttons below are instantiated from quadPrefab.
		InitPrefabs();
		UpdateScreen();
		
		// Initialize the close button:
		close = InitButton(messagePopup.transform, close, quadPrefab, new Vector3(0, -0.88f, 0), errorPopupItemDepth, horizontal, vertical, 1, 1, true, "CLOSE");
		
		// Add a text label to the popup button:
		AddText(close.transform.position, "CLOSE", "Close", GlobalData.Scale(34), GUIItem.NormalTextColor, close.transform);
		
		
		// Initialize the apply button:
		apply = InitButton(messagePopup.transform, apply, quadPrefab, new Vector3(0, -0.88f, 0), errorPopupItemDepth, horizontal, vertical, 1, 1, true, "APPLY");
		
		// Add a text label to the popup button:
		AddText(apply.transform.position, "APPLY", "Apply", GlobalData.Scale(34), GUIItem.NormalTextColor, apply.transform);
		
		
		// Create background:
		InitPopupBackground(messagePopup.transform, horizontalBG, verticalBG, errorPopupBackgroundDepth);
		
		// Create quad to hold the amount of points the player has earned:
		GUIQuads.Add(points = ((GameObject)(Instantiate(quadPrefab))).transform.GetComponent<GUIQuad>());
		// The SetPositionMiddle result is only a start position; the next line places the quad
		// relative to popup, which exists after InitPopupBackground above.
		points.Init(messagePopup.transform, "points", (Texture2D)Resources.Load("Textures/Menu/Points"), SetPositionMiddle(0.5f, 0.5f, 4, 4, points));
		points.SetPosition(popup.transform.position + new Vector3(-0.4f, 0.8f, 0));
		points.Depth = errorPopupItemDepth;
		
		// The Facebook and Twitter icons share one spot. Every Init...Message method hides
		// twitterIcon, and only the Facebook prompts keep facebookIcon visible.
		GUIQuads.Add(facebookIcon = ((GameObject)(Instantiate(quadPrefab))).transform.GetComponent<GUIQuad>());
		facebookIcon.Init(messagePopup.transform, "facebook",  (Texture2D)Resources.Load("Textures/Menu/facebook"), SetPositionMiddle(0.5f, 0.5f, 4, 4, facebookIcon));
		facebookIcon.SetPosition(popup.transform.position + new Vector3(0f, 0.85f, 0));
		facebookIcon.Depth = errorPopupItemDepth;
		
		GUIQuads.Add(twitterIcon = ((GameObject)(Instantiate(quadPrefab))).transform.GetComponent<GUIQuad>());
		twitterIcon.Init(messagePopup.transform, "twitter", (Texture2D)Resources.Load("Textures/Menu/twitter"), SetPositionMiddle(0.5f, 0.5f, 4, 4, twitterIcon));
		twitterIcon.SetPosition(popup.transform.position + new Vector3(0f, 0.85f, 0));
		twitterIcon.Depth = errorPopupItemDepth;
		
		// Initialize the unlock shared levels popup button
		unlockShared = InitButton(messagePopup.transform, unlockShared, quadPrefab, popup.transform.position + new Vector3(0f, 0.9f, 0), errorPopupItemDepth, 22, 1, 1, 1, true, "UNLOCK_SHARED");
		// Add a text label to the button:
		AddText(unlockShared.transform.position, "UNLOCK_SHARED", "Unlock all levels -", GlobalData.Scale(34), GUIItem.NormalTextColor, unlockShared.transform);
		// Left anchoring and alignment make the label grow rightwards from the offset Enable gives
		// it, 2.1 left of the button centre.
		UpdateText("UNLOCK_SHARED", TextAnchor.MiddleLeft);
		UpdateText("UNLOCK_SHARED", TextAlignment.Left);
		// Add a text label to the button:
		AddText(unlockShared.transform.position, "UNLOCK_SHARED_POINTS", "Get 250", GlobalData.Scale(34), GUIItem.SCORE_COLOR_DARK, unlockShared.transform);
		// Anchored the same way and placed 0.67 right of centre by Enable, so the two labels read
		// as one line beside the points icon.
		UpdateText("UNLOCK_SHARED_POINTS", TextAnchor.MiddleLeft);
		UpdateText("UNLOCK_SHARED_POINTS", TextAlignment.Left);
		// Add child to button
		unlockShared.AddChild(childQuadPrefab, (Texture2D)Resources.Load("Textures/Menu/Points"), 1.2f, new Vector3(-1.95f, 0f, 0));
		
		// Initialize the restore unlock popup button
		restoreUnlocks = InitButton(messagePopup.transform, restoreUnlocks, quadPrefab, popup.transform.position + new Vector3(0f, 0.0f, 0), errorPopupItemDepth, 22, 1, 1, 1, true, "RESTORE_UNLOCKS");
		// Add a text label to the button:
		AddText(restoreUnlocks.transform.position, "RESTORE_UNLOCKS", "Restore purchase", GlobalData.Scale(34), GUIItem.NormalTextColor, restoreUnlocks.transform);
		
		// Initialize the unlock social levels popup button
		socialUnlocks = InitButton(messagePopup.transform, socialUnlocks, quadPrefab, popup.transform.position + new Vector3(0f, 0.0f, 0), errorPopupItemDepth, 22, 1, 1, 1, true, "SOCIAL_UNLOCKS");
		// Add a text label to the button:
		AddText(socialUnlocks.transform.position, "SOCIAL_UNLOCKS", "Unlock with a facebook post", GlobalData.Scale(34), GUIItem.NormalTextColor, socialUnlocks.transform);
		
		
		// Create background:
		GUIQuads.Add(background = GUIItem.AddBackgroundSquare(messagePopup, 0));
		// The returned position is discarded here; the background keeps the position
		// AddBackgroundSquare gave it.
		SetPositionMiddle(0.5f, 0.5f, 100, 100, background);
		background.Depth = backgroundDepth;
		
		
		// Initialize messages:
		AddText(popup.transform.position, "MESSAGE", "Message", GlobalData.Scale(28), GUIItem.NormalTextColor, popup.transform);
		// Placeholder only; Enable clears RATETAG and just InitRateMessage with twoTags fills it.
		AddText(popup.transform.position, "RATETAG", "RateTag", GlobalData.Scale(23), GUIItem.NormalTextColor, popup.transform);
		
		AddText(points.transform.position + new Vector3(0.5f, 0f, 0), "SCORE", "0", GlobalData.Scale(38), GUIItem.SCORE_COLOR_DARK, points.transform);
		// AddText appends to textQuads, so the last entry is the SCORE label just added; this must
		// be read before any other AddText call.
		scoreTotal = textQuads[textQuads.Count-1];
		UpdateText("SCORE", TextAnchor.MiddleLeft);
		
		// The animation component lives on the score text and gets a back-reference to its own
		// text quad.
		scoreTotal.TextQuad.AddComponent<ScoreAnimation>().TextQuad = scoreTotal;
		
		// Starts empty; it is the second label the ScoreAnimation writes to, in the animation
		// colour.
		AddText(points.transform.position + new Vector3(0.5f,0f,0), "SCORE_ANIM", string.Empty, GlobalData.Scale(38), GUIItem.SCORE_ANIM_COLOR_DARK, points.transform);
		UpdateText("SCORE_ANIM", TextAnchor.MiddleLeft);
		
		// Again takes the label just appended, which here is SCORE_ANIM.
		scoreTotal.TextQuad.GetComponent<ScoreAnimation>().AnimationQuad = textQuads[textQuads.Count-1];
		
		// Add dash line
		dash = (GameObject)Instantiate(Resources.Load("Prefabs/GUI/DashLine"));
		// Enable recomputes this same offset after re-centring popup.
		dash.transform.position = popup.transform.position - new Vector3(0f, 0.4f, 0.5f);
		dash.transform.parent = messagePopup.transform;
	}
	
	
	// Update the popup menu:
	public override void Update() {
		// Display hover effect on the buttons:
		close.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
		apply.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
		unlockShared.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
		restoreUnlocks.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
		socialUnlocks.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
		
		// If the player releases the mouse button after clicking on a button, process the command:
		if (Input.GetMouseButtonUp(0)) {
			// Close popup:
			if (close.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth))) {
				// "Post message" is set only by the Facebook prompts, so here close means Cancel
				// and returns to the menu that fits the post type.
				if (GetText("APPLY") == "Post message") {
					switch (fbMessage) {
					case FacebookMessage.RATING :
					case FacebookMessage.FREE_LEVELS :
						// If that menu is already showing, only the popup is dismissed instead of
						// switching menus.
						if (manager.CurrentMenuName == "SharedLevelsMenu") {
							manager.CurrentPopup = null;
						} else {
							ToMenu(manager.gameObject.GetComponent<SharedLevelsMenu>());
						}
						break;
						
					case FacebookMessage.LEVEL :
						if (manager.CurrentMenuName == "UserLevelsMenu") {
							manager.CurrentPopup = null;
						} else {
							ToMenu(manager.gameObject.GetComponent<UserLevelsMenu>());
						}
						break;
					}
				} else if (GetText("CLOSE") == "Continue") {
					ToMenu(manager.gameObject.GetComponent<MainMenu>());
				} else {
					// Plain dismiss, used for the score, removal and buy messages; on the main
					// menu the score animation started for InitScoreMessage is stopped too.
					manager.CurrentPopup = null;
					if (MenuManager.Instance.CurrentMenuName == "MainMenu") {
						scoreTotal.TextQuad.GetComponent<ScoreAnimation>().StopCounting();
					}
				}
			}
			
			// Apply:
			if (apply.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth))) {
				
				// Facebook:
				if (GetText("APPLY") == "Post message") {
					// Posts postMessage through FacebookSystem according to fbMessage, then moves
					// on.
					switch (fbMessage) {
					case FacebookMessage.RATING :
						GameManager.Instance.FacebookSystem.PostRating(postMessage);
						ToMenu(manager.gameObject.GetComponent<SharedLevelsMenu>());
						break;
						
					case FacebookMessage.LEVEL :
						// LEVEL requires the current menu to be a LevelEditorMenu, because of the
						// cast below.
						GameManager.Instance.FacebookSystem.PostScreenshot(postMessage);
						((LevelEditorMenu)MenuManager.Instance.CurrentMenu).BackToLevelEditor();
						ToMenu(manager.gameObject.GetComponent<UserLevelsMenu>());
						break;
						
					case FacebookMessage.FREE_LEVELS :
						GameManager.Instance.FacebookSystem.PostFreeLevels(postMessage);
						
						// FREE_LEVELS grants the social unlock and GlobalData.SOCIAL_POST_CREDITS
						// shared credits, then saves them before showing the result.
						HandleData.FreeSocialLevels = true;
						HandleData.SharedCredits += GlobalData.SOCIAL_POST_CREDITS;
						HandleData.SaveGame();
						
						// The result reuses this popup. APPLY is hidden but keeps "Post message",
						// so its Close still takes the Facebook branch and leads to
						// SharedLevelsMenu.
						InitFreeUnlocksSuccessful();
						break;
					}
				} else if (GetText("APPLY") == "Remove") {
					Database.Instance.DeleteLevel(((UserLevelsMenu)manager.CurrentMenu).LevelCode());
					// WaitingPopup replaces this popup while the server deletion is under way.
					manager.CurrentPopup = manager.GetComponent<WaitingPopup>();
					manager.CurrentPopup.Enable();
					manager.GetComponent<WaitingPopup>().DeleteLevel();
				} else {
					((UserLevelsMenu)manager.CurrentMenu).RemoveLevel();
					// The else branch covers "Delete" for an unpublished level:
					// UserLevelsMenu.RemoveLevel removes it locally and the popup is dismissed.
					manager.CurrentPopup = null;
				}
				
			}
			if (unlockShared.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth))) {
				// The waiting popup appears only if the purchase request is accepted; on false
				// nothing changes.
				if (GameManager.Instance.InAppPurchaseSystem.RequestProductPurchase("inapp_sharedFREE")) {
            		MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<WaitingPopup>();
                	MenuManager.Instance.CurrentPopup.Enable();
				}
			}
			
			if (restoreUnlocks.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth))) {
				// Same pattern as the purchase: the waiting popup appears only if the restore
				// request starts.
				if (GameManager.Instance.InAppPurchaseSystem.RequestRestoreTransactions()) {
            		MenuManager.Instance.CurrentPopup = MenuManager.Instance.gameObject.GetComponent<WaitingPopup>();
                	MenuManager.Instance.CurrentPopup.Enable();
				}
			}
			
			if (socialUnlocks.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth))) {
				// Disable then Enable resets positions and default labels, and InitSocialMessage
				// then turns the popup into the free-levels Facebook prompt.
				Disable();
				Enable();
				InitSocialMessage();
			}
		}
		
	}	
	
	/// <summary>
	/// Sets the FREE_LEVELS post and hides the unlock and score parts, leaving the message, the
	/// Facebook icon and the Cancel and Post message buttons.
	/// </summary>
	private void InitSocialMessage() {
		postMessage = "Check out Ichi on www.game-site.example! It's an awesome one button puzzle game for iOS, Android, PC & mac.";
		fbMessage = FacebookMessage.FREE_LEVELS;
		
		unlockShared.Disable();
		restoreUnlocks.Disable();
		socialUnlocks.Disable();
		
		scoreTotal.Disable();
		points.Disable();
		
		UpdateText("MESSAGE", "Check out Ichi!\n It's an awesome one button puzzle game.");
		// Moves the message just above the popup centre and forward in z, clear of the icon.
		UpdateText("MESSAGE", popup.transform.position + new Vector3(0f, 0.125f, 0.25f));
		
		twitterIcon.Disable();
		
		UpdateText("CLOSE", "Cancel");
		// This label sends the next close or apply click into Update's Facebook branch.
		UpdateText("APPLY", "Post message");
		
		// Enable leaves close and apply on the same spot; shifting each 1.22 sideways sets them
		// 2.44 apart. Calling this twice without Enable would spread them further.
		close.SetPosition(close.transform.position - new Vector3(1.22f, 0, 0));
		apply.SetPosition(apply.transform.position + new Vector3(1.22f, 0, 0));
	}
	
	/// <summary>
	/// The reward is the growth in downloads since the stored total; for example, a stored 40 and a
	/// new count of 43 give "played 3 times" and "3 points".
	/// </summary>
	public void InitScoreMessage(int downloadCount) {
		unlockShared.Disable();
		restoreUnlocks.Disable();
		socialUnlocks.Disable();
		
		apply.Disable();
		
		facebookIcon.Disable();
		twitterIcon.Disable();
		
		// Any difference of 1 or less, zero included, uses the singular text.
		if (downloadCount - HandleData.TotalDownloads > 1) {
			UpdateText("MESSAGE", "Your levels have been played " + (downloadCount - HandleData.TotalDownloads) + " times.\nYou earned " + (downloadCount - HandleData.TotalDownloads) + " points.");
		} else {
			UpdateText("MESSAGE", "One of your levels has been played.\nYou earned a point.");
		}
		
		HandleData.TotalDownloads = downloadCount;
		// Current downloads exclude those on deleted levels; for example, 43 total and 5 deleted
		// give 38.
		HandleData.CurrentDownloads = downloadCount - HandleData.DeletedDownloads;
		
		HandleData.SaveGame();
		
		// The label starts at the previous score before UpdateScore on the ScoreAnimation; the
		// main menu text below gets the new score directly.
		scoreTotal.TextComponent.text = HandleData.PreviousScore.ToString();
		scoreTotal.TextQuad.GetComponent<ScoreAnimation>().UpdateScore();
		if (MenuManager.Instance.CurrentMenuName == "MainMenu") {
			((MainMenu)MenuManager.Instance.CurrentMenu).ScoreText.UpdateText(HandleData.Score.ToString());
		}
	}
	
	/// <summary>
	/// Leaves unlockShared plus whichever of restoreUnlocks or socialUnlocks Enable kept, and only
	/// hides the score, APPLY and the icons.
	/// </summary>
	public void InitBuySharedMessage() {
		scoreTotal.Disable();
		points.Disable();
		
		apply.Disable();
		
		facebookIcon.Disable();
		twitterIcon.Disable();
		
		if (HandleData.FreeSocialLevels) {
			UpdateText("MESSAGE", "Or, if already bought:");
			// Unlike the prompts, these positions are absolute rather than relative to popup, with
			// z set to the item depth.
			UpdateText("MESSAGE", new Vector3(0f, 0.45f, errorPopupItemDepth));
		} else {
			UpdateText("MESSAGE", "Or, get 15 more levels for free!");
			UpdateText("MESSAGE", new Vector3(0f, 0.45f, errorPopupItemDepth));
		}
	}
	
	// Set text of popup:
	public void InitRemoveLevelMessage(bool published, string levelName) {
		
		unlockShared.Disable();
		restoreUnlocks.Disable();
		socialUnlocks.Disable();
		
		scoreTotal.Disable();
		points.Disable();
		
		facebookIcon.Disable();
		twitterIcon.Disable();
		
		// For a published level named Cave this reads "Are you sure you want to remove", then
		// 'Cave', then "from the server?" on three lines; unpublished gives "delete 'Cave'?".
		UpdateText("MESSAGE", "Are you sure you want to " + (published ? "remove" : "delete") + "\n'" + levelName + "'" + (published ? "\nfrom the server?" : "?"));
		UpdateText("MESSAGE", new Vector3(0f, 0.45f, errorPopupItemDepth));
		UpdateText("CLOSE", "Cancel");
		// The label picks the branch in Update: Remove deletes on the server, Delete removes
		// locally.
		UpdateText("APPLY", (published ? "Remove" : "Delete"));
		
		close.SetPosition(close.transform.position - new Vector3(1.22f, 0, 0));
		apply.SetPosition(apply.transform.position + new Vector3(1.22f, 0, 0));
	}
	
	// Set text of popup:
	public void InitRemoveSuccessful() {
		unlockShared.Disable();
		restoreUnlocks.Disable();
		socialUnlocks.Disable();
		
		scoreTotal.Disable();
		points.Disable();
		apply.Disable();
		
		facebookIcon.Disable();
		twitterIcon.Disable();
		
		// Only CLOSE is relabelled; APPLY keeps whatever text it had, though the button is hidden.
		UpdateText("MESSAGE", "Your level was successfully removed\nfrom the server!");
		UpdateText("MESSAGE", new Vector3(0f, 0.45f, errorPopupItemDepth));
		UpdateText("CLOSE", "Close");
	}
	
	// Set text of popup:
	public void InitFreeUnlocksSuccessful() {
		unlockShared.Disable();
		restoreUnlocks.Disable();
		socialUnlocks.Disable();
		
		scoreTotal.Disable();
		points.Disable();
		apply.Disable();
		
		facebookIcon.Disable();
		twitterIcon.Disable();
		
		UpdateText("MESSAGE", "You can now play 15 more levels!");
		UpdateText("MESSAGE", new Vector3(0f, 0.45f, errorPopupItemDepth));
		UpdateText("CLOSE", "Close");
		
		// Apply is hidden, so close alone is re-centred and lowered, undoing the sideways shift
		// from InitSocialMessage, and its click bounds are reset.
		close.SetPosition(SetPositionMiddle(0.5f, 0.5f, 1, 1, close));
		close.SetPosition(close.transform.position + new Vector3(0f, -0.88f, 0f));
		close.SetBoundsScale(new Vector3(horizontal+2, vertical+2, 1));
	}
	
	public void InitPurchaseSuccessful(string message) {
		unlockShared.Disable();
		restoreUnlocks.Disable();
		socialUnlocks.Disable();
		
		scoreTotal.Disable();
		points.Disable();
		apply.Disable();
		
		facebookIcon.Disable();
		twitterIcon.Disable();
		
		UpdateText("MESSAGE", message);
		UpdateText("MESSAGE", new Vector3(0f, 0.45f, errorPopupItemDepth));
		// "Continue" makes Update's close branch go to the main menu.
		UpdateText("CLOSE", "Continue");
	}
	
	// Set text of popup:
	public void InitRateMessage(string text, string _postMessage, bool twoTags) {
		// A rating prompt is a Facebook prompt whose Cancel and post both lead to
		// SharedLevelsMenu.
		InitFacebookMessage(text, _postMessage, FacebookMessage.RATING);
		
		// With twoTags the text moves from MESSAGE into RATETAG, placed 0.01 lower than the usual
		// prompt text.
		if (twoTags) {
			UpdateText("MESSAGE", string.Empty);
			UpdateText("RATETAG", text);
			UpdateText("RATETAG", popup.transform.position + new Vector3(0f, 0.1325f, 0.25f));
		}
	}
		
	// Set text of popup:
	public void InitLevelMessage(string text, string _postMessage) {
		// A level prompt posts a screenshot and returns to UserLevelsMenu.
		InitFacebookMessage(text, _postMessage, FacebookMessage.LEVEL);
	}
	
	// Set text of popup:
	private void InitFacebookMessage(string text, string _postMessage, FacebookMessage _fbMessage) {
		// Shared by the rating and level prompts: stores the post text and type, then hides
		// everything but the message, the Facebook icon and the two buttons.
		postMessage = _postMessage;
		
		fbMessage = _fbMessage;
		
		unlockShared.Disable();
		restoreUnlocks.Disable();
		socialUnlocks.Disable();
		
		scoreTotal.Disable();
		points.Disable();
		twitterIcon.Disable();
		
		UpdateText("MESSAGE", text);
		UpdateText("MESSAGE", popup.transform.position + new Vector3(0f, 0.1425f, 0.25f));
		UpdateText("CLOSE", "Cancel");
		UpdateText("APPLY", "Post message");
		
		// Same 1.22 split as in InitSocialMessage; it relies on Enable having stacked the buttons
		// first.
		close.SetPosition(close.transform.position - new Vector3(1.22f, 0, 0));
		apply.SetPosition(apply.transform.position + new Vector3(1.22f, 0, 0));
	}
	
	// Disable the menu:
	public override void Disable() {
		dash.SetActive(false);
		base.Disable();
	}
		
	// Enable the menu:
	public override void Enable() {
		// Re-centres everything after UpdateScreen, then lays out the items relative to popup and
		// resets the labels to their defaults.
		base.Enable();
		
		UpdateScreen();
		
		dash.SetActive(true);
		
		// Update position:
		close.SetPosition(SetPositionMiddle(0.5f, 0.5f, 1, 1, close));
		apply.SetPosition(SetPositionMiddle(0.5f, 0.5f, 1, 1, apply));
		unlockShared.SetPosition(SetPositionMiddle(0.5f, 0.5f, 1, 1, unlockShared));
		restoreUnlocks.SetPosition(SetPositionMiddle(0.5f, 0.5f, 1, 1, restoreUnlocks));
		socialUnlocks.SetPosition(SetPositionMiddle(0.5f, 0.5f, 1, 1, socialUnlocks));
		popup.SetPosition(SetPositionMiddle(0.5f, 0.5f, 1, 1, popup));
		
		dash.transform.position = popup.transform.position - new Vector3(0f, 0.4f, 0.5f);
		
		points.SetPosition(popup.transform.position + new Vector3(-0.4f, 0.8f, 0));
		// The icon sits at 0.9 here, slightly higher than the 0.85 used in Init.
		facebookIcon.SetPosition(popup.transform.position + new Vector3(0f, 0.9f, 0));
		
		// Sets the buttons down a bit to fit with the message popup:
		close.SetPosition(close.transform.position + new Vector3(0f, -0.88f, 0f));
		apply.SetPosition(apply.transform.position + new Vector3(0f, -0.88f, 0f));
		// unlockShared sits 0.9 above centre; restoreUnlocks and socialUnlocks both stay at the
		// centre, so only one is kept.
		unlockShared.SetPosition(unlockShared.transform.position + new Vector3(0f, 0.9f, 0f));
		
		// Once the social unlock is used, the social button is hidden and restore is offered;
		// otherwise restore is hidden.
		if (HandleData.FreeSocialLevels) {
			restoreUnlocks.SetPosition(restoreUnlocks.transform.position + new Vector3(0f, 0.0f, 0f));
			socialUnlocks.Disable();
		} else {
			socialUnlocks.SetPosition(socialUnlocks.transform.position + new Vector3(0f, 0.0f, 0f));
			restoreUnlocks.Disable();
		}
		
		// Set the popup's depth:
		close.Depth = errorPopupItemDepth;
		apply.Depth = errorPopupItemDepth;
		points.Depth = errorPopupItemDepth;
		facebookIcon.Depth = errorPopupItemDepth;
		popup.Depth = errorPopupBackgroundDepth;
		
		close.SetBoundsScale(new Vector3(horizontal+2, vertical+2, 1));
		apply.SetBoundsScale(new Vector3(horizontal+2, vertical+2, 1));
		// The 22-wide unlock buttons get 24 by 3 click bounds.
		unlockShared.SetBoundsScale(new Vector3(24, 3, 1));
		restoreUnlocks.SetBoundsScale(new Vector3(24, 3, 1));
		socialUnlocks.SetBoundsScale(new Vector3(24, 3, 1));
		
		// Update text position:
		UpdateText("MESSAGE", popup.transform.position);
		UpdateText("CLOSE", close.transform.position);
		UpdateText("APPLY", apply.transform.position);
		UpdateText("UNLOCK_SHARED", unlockShared.transform.position - new Vector3(2.1f, 0f, 0));
		UpdateText("UNLOCK_SHARED_POINTS", unlockShared.transform.position + new Vector3(0.67f, 0f, 0));
		UpdateText("RESTORE_UNLOCKS", restoreUnlocks.transform.position);
		UpdateText("SOCIAL_UNLOCKS", socialUnlocks.transform.position);
		
		// Set default text:
		UpdateText("CLOSE", "Close");
		// With APPLY empty, Update treats close as a plain dismiss until an Init...Message method
		// sets the label.
		UpdateText("APPLY", string.Empty);
		UpdateText("RATETAG", string.Empty);
	}
}
