/*
 * Shows one of a fixed set of error messages with a single button whose label and action depend on
 * the error. SetError stores the error and writes the message into the "ERROR" text and the label
 * into "ERROR_BUTTON". Both texts are created in Init, so Init must run first. Enable re-centres
 * the panel and button and moves both texts along with them. Update runs the chosen error's action
 * when the button is released: most errors just close the popup, and a few also change menus or
 * unpublish a level.
 */
using UnityEngine;
using Playtomic;

public class ErrorPopup : Menu {
	/// <summary>
	/// Each value has its own message and button label in SetError and its own branch in Update.
	/// </summary>
	public enum Error{
		PUBLISH_FAILED,
		DOWNLOAD_FAILED,
		DELETE_FAILED,
		RATE_FAILED,
		NO_INTERNET,
		NOT_FOUND,
		APPSTORE_FAILED,
		NO_BILLING,
		LEVEL_NOT_FOUND
	}
	
	/// <summary>
	/// Holds PUBLISH_FAILED, the enum's zero value, until SetError is first called.
	/// </summary>
	private Error currentError;
	
	private GUIQuad error;
	private GUIQuad background;
	
	private GameObject errorPopup;
	
	private int horizontal = 10;
	private int vertical = 2;
	private int horizontalBG = 23;
	private int verticalBG = 9;
	
	/// <summary>
	/// Several messages share identical wording, but each error keeps its own field so they can be
	/// changed separately.
	/// </summary>
	private string publishFailedText = "Could not connect to database.\nYou need to be connected\nto the internet.";
	private string downloadFailedText = "Could not connect to database\nor code is incorrect.";
	private string rateFailedText = "Could not connect to database.\nYou need to be connected\nto the internet.";
	private string deleteFailedText = "Could not connect to database.\nYou need to be connected\nto the internet.";
	private string noInternetText = "Could not connect to database.\nYou need to be connected\nto the internet.";
	private string notFoundText = "User or level was not found";
	private string appStoreFailedText = "Did not receive a response from\n Apple App store.";
	private string noBillingText = "This device does not support\nin-app billing.";
	private string levelNotFoundText = "Your level was not found.\n Please re-upload your level.";
	
	/// <summary>
	/// Button labels, which are paired with the message fields above in SetError.
	/// </summary>
	private string publishFailedButtonText = "Back to editor";
	private string downloadFailedButtonText = "Continue";
	private string rateFailedButtonText = "Continue";
	private string deleteFailedButtonText = "Continue";
	private string noInternetButtonText = "Back to menu";
	private string notFoundButtonText = "Close";
	private string appStoreFailedButtonText = "Close";
	private string noBillingButtonText = "Close";
	private string levelNotFoundButtonText = "Close";
	
	public override void Init(MenuManager _manager){
		manager = _manager;
		
		errorPopup = new GameObject();
		errorPopup.name = "errorPopup";
		errorPopup.transform.parent = manager.PopupHolder.transform;

		InitPrefabs();
		UpdateScreen();
		
		error = InitButton(errorPopup.transform, error,
			quadPrefab, 
			new Vector3(0,-0.6f,0),
			errorPopupItemDepth, horizontal, vertical, 1, 1,
			true, "ERROR");

		// The "Close" label is only a starting value; SetError overwrites it with the label for
		// the current error.
		AddText(error.transform.position, "ERROR_BUTTON", "Close", GlobalData.Scale(34),
			GUIItem.NormalTextColor, error.transform);
		
		InitPopupBackground(errorPopup.transform, horizontalBG, verticalBG, errorPopupBackgroundDepth);
		
		GUIQuads.Add(background = GUIItem.AddBackgroundSquare(errorPopup,0));
		SetPositionMiddle(0.5f, 0.5f, 100, 100, background);
		background.Depth = backgroundDepth;
		
		// The "Error" text is a placeholder that SetError replaces with the full message.
		AddText(popup.transform.position + new Vector3(0,0.25f,0), "ERROR", "Error",
			GlobalData.Scale(34), GUIItem.NormalTextColor, popup.transform);
	}

	public override void Update(){
		error.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
		if(Input.GetMouseButtonUp(0)){
			if(error.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth))){
				// Branches on the error stored by the last SetError, so the action always matches
				// the shown message.
				switch(currentError){
					case Error.PUBLISH_FAILED:
						// Closes the popup and then casts the current menu to LevelEditorMenu, so
						// this error must only be raised while that menu is current.
						manager.CurrentPopup = null;
						((LevelEditorMenu)MenuManager.Instance.CurrentMenu).BackToLevelEditor();
						break;
					case Error.DOWNLOAD_FAILED:
						manager.CurrentPopup = null;
						break;
					case Error.DELETE_FAILED:
						manager.CurrentPopup = null;
						break;
					case Error.RATE_FAILED:
						manager.CurrentPopup = null;
						break;
					case Error.NO_INTERNET:
						// Leaves for the main menu without clearing CurrentPopup in this branch.
						BackToMainMenu();
						break;
					case Error.NOT_FOUND:
						manager.CurrentPopup = null;
						break;
					case Error.APPSTORE_FAILED:
						manager.CurrentPopup = null;
						break;
					case Error.NO_BILLING:
						manager.CurrentPopup = null;
						break;
					case Error.LEVEL_NOT_FOUND:
						// Calls UnPublishLevel with -1 on the UserLevelsMenu component of the menu
						// manager's object before closing the popup.
						MenuManager.Instance.gameObject.GetComponent<UserLevelsMenu>().UnPublishLevel(-1);
						manager.CurrentPopup = null;
						break;
				}
			}
		}
	}
	
	public void SetError(Error _error){
		currentError = _error;
		switch(currentError){
			case Error.PUBLISH_FAILED:
				UpdateText("ERROR",publishFailedText);
				UpdateText("ERROR_BUTTON",publishFailedButtonText);
				break;
			case Error.DOWNLOAD_FAILED:
				UpdateText("ERROR",downloadFailedText);
				UpdateText("ERROR_BUTTON",downloadFailedButtonText);
				break;
			case Error.RATE_FAILED:
				UpdateText("ERROR",rateFailedText);
				UpdateText("ERROR_BUTTON",rateFailedButtonText);
				break;
			case Error.DELETE_FAILED:
				UpdateText("ERROR",deleteFailedText);
				UpdateText("ERROR_BUTTON",deleteFailedButtonText);
				break;
			case Error.NO_INTERNET:
				UpdateText("ERROR",noInternetText);
				UpdateText("ERROR_BUTTON",noInternetButtonText);
				break;
			case Error.NOT_FOUND:
				UpdateText("ERROR",notFoundText);
				UpdateText("ERROR_BUTTON",notFoundButtonText);
				break;
			case Error.APPSTORE_FAILED:
				UpdateText("ERROR",appStoreFailedText);
				UpdateText("ERROR_BUTTON",appStoreFailedButtonText);
				break;
			case Error.NO_BILLING:
				UpdateText("ERROR",noBillingText);
				UpdateText("ERROR_BUTTON",noBillingButtonText);
				break;
			case Error.LEVEL_NOT_FOUND:
				UpdateText("ERROR",levelNotFoundText);
				UpdateText("ERROR_BUTTON",levelNotFoundButtonText);
				break;
		}
	}
	
	public override void Enable(){
		UpdateScreen();
		// UpdateScreen runs first so the centring uses current screen values. The button is then
		// centred and moved 0.6 units down, the same offset Init used.
		popup.SetPosition(SetPositionMiddle(0.5f,0.5f,1,1, popup));
		error.SetPosition(SetPositionMiddle(0.5f,0.5f,1,1, error));
		error.SetPosition(error.transform.position+new Vector3(0,-0.6f,0));
		
		error.Depth = errorPopupItemDepth;
		popup.Depth = errorPopupBackgroundDepth;
		// Touch bounds are 12 by 4, two larger than the button's 10 by 2 size in each direction.
		error.SetBoundsScale(new Vector3(horizontal+2, vertical+2, 1));
		
		// Moves both texts to follow the re-placed quads; the 0.25 offset matches the one used in
		// Init.
		UpdateText("ERROR", popup.transform.position + new Vector3(0,0.25f,0));
		UpdateText("ERROR_BUTTON", error.transform.position);
		base.Enable();
	}
}
