/*
 * Asks whether to save the level being edited, showing its thumbnail, name and author with Save
 * and Do not save buttons. Init builds everything once under a holder parented to the manager's
 * popup holder. Enable fills in the name, user and thumbnail and shows the dash line, and Update
 * polls the mouse each frame. Both buttons lead to the user levels menu; only Save first writes
 * the level and its info into the editor's save slot.
 */
using UnityEngine;

public class SavePopup : Menu
{
	private GUIQuad save;
	private GUIQuad quit;
	private GUIQuad image;
	private GUIQuad background;
	
	private GameObject dash;
	
	private GameObject savePopup;
	
	/// <summary>
	/// Button size in grid cells for both buttons.
	/// </summary>
	private int horizontal = 10;
	private int vertical = 2;
	
	/// <summary>
	/// Panel size in cells passed to InitPopupBackground.
	/// </summary>
	private int horizontalBG = 24;
	private int verticalBG = 14;
	
	public override void Init(MenuManager _manager)
	{
		manager = _manager;
		
		savePopup = new GameObject();
		savePopup.name = "savePopup";
		savePopup.transform.parent = manager.PopupHolder.transform;
		
		InitPrefabs();
		
		UpdateScreen();
		
		// Save and Do not save sit mirrored at x = -1.22 and 1.22 on the same row.
		save = InitButton( savePopup.transform, save, quadPrefab, new Vector3( -1.22f, -1f, 0f ), popupItemDepth, horizontal, vertical, 1, 1, true, "SAVE");
		AddText( save.transform.position, "SAVE", "Save", GlobalData.Scale( 34 ), GUIItem.NormalTextColor, save.transform );
		
		quit = InitButton( savePopup.transform, quit, quadPrefab, new Vector3( 1.22f, -1f, 0f ), popupItemDepth, horizontal, vertical, 1, 1, true, "QUIT");
		AddText( quit.transform.position, "QUIT", "Do not save", GlobalData.Scale( 34 ), GUIItem.NormalTextColor, quit.transform );
		
		InitPopupBackground( savePopup.transform, horizontalBG, verticalBG, popupBackgroundDepth );
		
		GUIQuads.Add( image = ((GameObject)GameObject.Instantiate( quadPrefab )).transform.GetComponent<GUIQuad>() );
		image.Init( savePopup.transform, "image", SetPositionMiddle( 0.5f, 0.5f, 6f, 4.6f, image ) );
		
		horiImageSides = vertImageSides = 7;
		
		// The frame is offset 1.525 left and 0.525 up from the popup centre.
		InitImageRectangle( image, popup.transform.position - new Vector3( 1.525f, -0.525f, 0f ), horiImageSides, vertImageSides, image.transform.localScale.x, image.transform.localScale.y );
		image.Depth = popupItemDepth;
		
		InitTextField( savePopup, 2 );
		textField.SetPosition( textField.transform.position + new Vector3( 0.93f, 1.008f, 0f ) );
		AddTextFieldText( new Vector3( 1.45f, -0.15f, 0f ), new Vector3( 1.45f, 0.1f, 0f ), new Vector3( 1f, 0.1f, 0f ) );
		
		GUIQuads.Add( background = GUIItem.AddBackgroundSquare( savePopup, 0 ) );
        SetPositionMiddle( 0.5f, 0.5f, 100f, 100f, background );
        background.Depth = backgroundDepth;
		
		dash = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/GUI/DashLine") );
		dash.transform.position = popup.transform.position - new Vector3( 0f, 0.5f, 0.5f );
		dash.transform.parent = savePopup.transform;
	}
	
	public override void Update()
    {
		UpdateText( "LevelName" );
		// CheckPressed runs every frame for the pressed look; actions fire only when the mouse
		// button is released over a button.
		save.CheckPressed( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) );
		quit.CheckPressed( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) );

        if( Input.GetMouseButtonUp( 0 ) )
        {
            if( save.MouseTouch( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) ) )
            {
				// Level data is written before its info, both to the editor's SaveIndex slot, and
				// only then does the popup leave; the editor must still be the current menu for
				// these casts to be non-null.
				SaveLevel.SaveLevelToFolder( ( manager.CurrentMenu as LevelEditorMenu ).SaveIndex );
				SaveLevel.SaveLevelInfoToFolder( ( manager.CurrentMenu as LevelEditorMenu ).SaveIndex, ( manager.CurrentMenu as LevelEditorMenu ).LevelName );
				ToMenu( manager.GetComponent<UserLevelsMenu>() );
            }
			
			if( quit.MouseTouch( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) ) )
            {
				// Leaves without writing anything, so unsaved edits are dropped.
				ToMenu( manager.GetComponent<UserLevelsMenu>() );
            }
        }
	}

	public override void Enable()
	{
		UpdateText( "LevelName", ( manager.CurrentMenu as LevelEditorMenu ).LevelName );
		UpdateText( "UserName", HandleData.UserName );
		textMode = false;
		
		image.SetTexture( LevelData.TempThumb );
		
		base.Enable();
		
		// The dash is shown after base.Enable, and Disable hides it before base.Disable.
		dash.SetActive( true );
	}
	
	public override void Disable()
	{
		dash.SetActive( false );
		
		base.Disable();
	}
}
