/*
 * Shows a popup where the player types a level code or user name and starts a search with it.
 * Update feeds keystrokes into the "CODE" text and watches the Search and Close buttons. Search,
 * triggered by the button or by Enter, closes the popup. It then asks Database to fill the array
 * last given through CodeList, for the current menu's page. A four-character entry is searched as
 * a code and any other length as a user ID.
 */
using UnityEngine;
using Playtomic;

public class CodePopup : Menu {
	private GUIQuad search;
	private GUIQuad close;
	private GUIQuad background;
	
	private GameObject dash;
	
	private ServerLevel[] codeList;
	
	private GameObject codePopup;
	
	private string code = string.Empty;
	
	private int horizontal = 10;
	private int vertical = 2;
	private int horizontalBG = 23;
	private int verticalBG = 10;
	
	public ServerLevel[] CodeList{
		set{
			codeList = value;
		}
	}
	
	public string Code{
		get{
			return code;
		}
	}
	
	public override void Init(MenuManager _manager){
		manager = _manager;
		
		codePopup = new GameObject();
		codePopup.name = "codePopup";
		codePopup.transform.parent = manager.PopupHolder.transform;

		// Caps the typed text at 15 characters; UpdateCode drops further characters instead of
		// replacing any.
		keyLimit = 15;

		InitPrefabs();
		UpdateScreen();
		
		search = InitButton(codePopup.transform, search,
			quadPrefab, 
			new Vector3(1.22f,-0.7f,0),
			errorPopupItemDepth, horizontal, vertical, 1, 1,
			true, "SEARCH");
		AddText(search.transform.position, "SEARCH", "Search", GlobalData.Scale(34),
			GUIItem.NormalTextColor, search.transform);

		close = InitButton(codePopup.transform, close,
			quadPrefab, 
			new Vector3(-1.22f,-0.7f,0),
			errorPopupItemDepth, horizontal, vertical, 1, 1,
			true, "CLOSE");
		AddText(close.transform.position, "CLOSE", "Close", GlobalData.Scale(34),
			GUIItem.NormalTextColor, close.transform);
		
		InitPopupBackground(codePopup.transform, horizontalBG, verticalBG, errorPopupBackgroundDepth);
		
		GUIQuads.Add(background = GUIItem.AddBackgroundSquare(codePopup,0));
		SetPositionMiddle(0.5f, 0.5f, 100, 100, background);
		background.Depth = backgroundDepth;
		
		InitTextField(codePopup, 1);
		// Lifts the text field 0.4 units above its default spot so it sits between the prompt text
		// and the buttons.
		textField.SetPosition(textField.transform.position+new Vector3(0,0.4f,0));
		textField.Depth = errorPopupItemDepth;
		
		AddTextFieldText();
		
		dash = (GameObject)Instantiate(Resources.Load("Prefabs/GUI/DashLineSmall"));
		dash.transform.position = popup.transform.position-new Vector3(0,0.2f,0.5f);
		dash.transform.parent = codePopup.transform;
		
		AddText(popup.transform.position+new Vector3(0,0.9f,0), "ENTER", "Enter code or Name:",
			GlobalData.Scale(34), GUIItem.NormalTextColor, popup.transform);
	}
	
	public override void Update(){
		UpdateCode("CODE");
		
		// Pressed states are refreshed every frame, but the actions below fire only on the frame
		// the mouse button is released.
		search.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
		close.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
		
		if(Input.GetMouseButtonUp(0)){
			if(search.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth))){
				Search();
			}
			if(close.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth))){
				manager.CurrentPopup = null;
			}
		}
	}
	
	/// <summary>
	/// Handles every character typed this frame, in order. Backspace removes the last character if
	/// there is one, Enter or Return runs Search, and other characters that pass
	/// GlobalData.CheckChar are appended while under keyLimit. For example, text "ab" with input
	/// "c\b" becomes "abc" and then "ab".
	/// </summary>
	public void UpdateCode(string id){
		for(int i = 0; i < Input.inputString.Length; i++){
			c = Input.inputString[i];
			if(c == '\b'){
				if(GetTextLength(id) > 0){
					UpdateText(id, GetText(id).Substring(0,GetTextLength(id)-1));
				}
			} else if(c == '\n' || c == '\r'){
				// Search runs inside the loop, so characters typed after Enter in the same frame
				// are still applied to the text.
				Search();
			} else if(GlobalData.CheckChar(c)){
				if(GetText(id).Length < keyLimit){
					UpdateText(id, GetText(id)+c);
				}
			}
		}
	}
	
	/// <summary>
	/// Casts the current menu to SharedLevelsMenu, so this popup must only be opened over that
	/// menu.
	/// </summary>
	void Search(){
		((SharedLevelsMenu)manager.CurrentMenu).EnableLoadData();
		manager.CurrentPopup = null;
		
		code = GetText("CODE");
		// "AB12" has length 4 and is searched as a code, while "Bob" or "Player12" goes to the
		// user-ID search.
		if(code.Length == 4){
			Database.Instance.LoadCodeLevels(codeList, code,manager.CurrentMenu.CurrentPage);
		} else {
			Database.Instance.LoadUserIDLevels(codeList, code, manager.CurrentMenu.CurrentPage);
		}
	}
	
	public override void Enable(){
		dash.SetActive(true);
		base.Enable();
	}
	
	public override void Disable(){
		dash.SetActive(false);
		base.Disable();
	}
}
