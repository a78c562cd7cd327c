/*
 * Runs the popup shown when a test play of an edited level finishes, with Back and Publish Level
 * buttons below the level's thumbnail, name and author. Init builds everything once. Enable and
 * then every Update decide whether Publish can be used by checking the editor's level name. When
 * the mouse button is released, Back resets the level and starts a transition. Publish opens the
 * waiting popup after sending the level to the database, or opens the user name popup when no user
 * name is stored, and in both cases saves the level and its info to the editor's slot.
 */
using UnityEngine;

public class TestCompletePopup : Menu
{
	private GUIQuad edit;
	private GUIQuad publish;
	private GUIQuad image;
	private GUIQuad background;
	
	private GameObject dash;
	
	private GameObject testCompletePopup;
	
	private int horizontal = 10;
	private int vertical = 2;
	
	private int horizontalBG = 24;
	private int verticalBG = 14;
	
	public override void Init(MenuManager _manager)
	{
		manager = _manager;
		
		testCompletePopup = new GameObject();
		testCompletePopup.name = "testCompletePopup";
		testCompletePopup.transform.parent = manager.PopupHolder.transform;
		
		InitPrefabs();
		
		UpdateScreen();
		
		// Back and Publish Level sit mirrored at x = -1.22 and 1.22.
		edit = InitButton( testCompletePopup.transform, edit, quadPrefab, new Vector3( -1.22f, -1f, 0f ), popupItemDepth, horizontal, vertical, 1, 1, true, "EDIT");
		AddText( edit.transform.position, "EDIT", "Back", GlobalData.Scale( 34 ), GUIItem.NormalTextColor, edit.transform );
		
		publish = InitButton( testCompletePopup.transform, publish, quadPrefab, new Vector3( 1.22f, -1f, 0f ), popupItemDepth, horizontal, vertical, 1, 1, true, "PUBLISH");
		AddText( publish.transform.position, "PUBLISH", "Publish Level", GlobalData.Scale( 34 ), GUIItem.NormalTextColor, publish.transform );
		
		InitPopupBackground( testCompletePopup.transform, horizontalBG, verticalBG, popupBackgroundDepth );
		
		GUIQuads.Add( image = ((GameObject)GameObject.Instantiate( quadPrefab )).transform.GetComponent<GUIQuad>() );
		image.Init( testCompletePopup.transform, "image", SetPositionMiddle( 0.5f, 0.5f, 6f, 4.6f, image ) );
		
		horiImageSides = vertImageSides = 7;
		
		InitImageRectangle( image, popup.transform.position - new Vector3( 1.525f, -0.525f, 0f ), horiImageSides, vertImageSides, image.transform.localScale.x, image.transform.localScale.y );
		image.Depth = popupItemDepth;
		
		InitTextField( testCompletePopup, 2 );
		textField.SetPosition( textField.transform.position + new Vector3( 0.93f, 1.008f, 0f ) );
		AddTextFieldText( new Vector3( 1.45f, -0.15f, 0f ), new Vector3( 1.45f, 0.1f, 0f ), new Vector3( 1f, 0.1f, 0f ) );
		
		GUIQuads.Add( background = GUIItem.AddBackgroundSquare( testCompletePopup, 0 ) );
        SetPositionMiddle( 0.5f, 0.5f, 100f, 100f, background );
        background.Depth = backgroundDepth;
		
		dash = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/GUI/DashLine") );
		dash.transform.position = popup.transform.position - new Vector3( 0f, 0.5f, 0.5f );
		dash.transform.parent = testCompletePopup.transform;
	}
	
	public override void Update()
    {
		UpdateText( "LevelName" );
		
		// Publish is usable only when the name is neither prompt text and passes CheckWhiteSpaces;
		// HighlightChilds(true) with Touchable false is the disabled state. The check runs every
		// frame, so entering a name unlocks the button straight away.
		if( ( manager.CurrentMenu as LevelEditorMenu ).LevelName != "Tap here to change" && ( manager.CurrentMenu as LevelEditorMenu ).LevelName != "Type to change name" && GlobalData.CheckWhiteSpaces( ( manager.CurrentMenu as LevelEditorMenu ).LevelName ) )
		{
			publish.HighlightChilds( false );
			publish.Touchable = true;
		}
		else
		{
			publish.HighlightChilds( true );
			publish.Touchable = false;
		}
		
		edit.CheckPressed( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) );
		publish.CheckPressed( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) );

        if( Input.GetMouseButtonUp( 0 ) )
        {
            if( edit.MouseTouch( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) ) )
            {
				// The level is reset before the transition starts.
				GameManager.Instance.LevelSystem.ResetLevel();
				manager.StartTransition( null );
            }
			
			if( publish.MouseTouch( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) ) )
            {
				// Cleared first, then set to whichever follow-up popup the user name check
				// chooses.
				manager.CurrentPopup = null;
				
				// An empty user name sends the player to the user name popup instead of
				// publishing.
				if( HandleData.UserName != string.Empty )
				{
					Database.Instance.PublishLevel( ( MenuManager.Instance.CurrentMenu as LevelEditorMenu ).LevelName );
					
					manager.CurrentPopup = manager.GetComponent<WaitingPopup>();
					manager.CurrentPopup.Enable();
					manager.GetComponent<WaitingPopup>().PublishLevel();
				}
				else
				{
					manager.CurrentPopup = manager.GetComponent<UserNamePopup>();
					manager.CurrentPopup.Enable();
				}
				
				// Runs after the popup switch in both branches, so the level is saved locally
				// whether publishing starts or a user name is asked for first.
				SaveLevel.SaveLevelToFolder( ( manager.CurrentMenu as LevelEditorMenu ).SaveIndex );
				SaveLevel.SaveLevelInfoToFolder( ( manager.CurrentMenu as LevelEditorMenu ).SaveIndex, ( manager.CurrentMenu as LevelEditorMenu ).LevelName );
			}
        }
	}

	public override void Enable()
	{
		UpdateText( "LevelName", ( manager.CurrentMenu as LevelEditorMenu ).LevelName );
		UpdateText( "UserName", HandleData.UserName );
		
		image.SetTexture( LevelData.TempThumb );
		
		// Enable checks for an empty name where Update uses CheckWhiteSpaces; from the first frame
		// on, Update's check decides.
		if( ( manager.CurrentMenu as LevelEditorMenu ).LevelName != "Tap here to change" && ( manager.CurrentMenu as LevelEditorMenu ).LevelName != "Type to change name" && ( manager.CurrentMenu as LevelEditorMenu ).LevelName != string.Empty )
		{
			publish.HighlightChilds( false );
			publish.Touchable = true;
		}
		else
		{
			publish.HighlightChilds( true );
			publish.Touchable = false;
		}
		
		// With ads on, the banner is hidden and the popup moved up by the camera offset; otherwise
		// it sits at the origin.
		if( GlobalData.AdsEnabled )
		{
			GameManager.Instance.AdvertSystem.HideBanner();
			testCompletePopup.transform.position = new Vector3( 0f, GlobalData.CAMERA_LITE_OFFSET, 0f );
		}
		else
		{
			testCompletePopup.transform.position = Vector3.zero;
		}
		
		// Touch areas are one cell larger on each side than the drawn 10 by 2 buttons, 12 by 4.
		edit.SetBoundsScale( new Vector3( horizontal + 2, vertical + 2, 1 ) );
		publish.SetBoundsScale( new Vector3( horizontal + 2, vertical + 2, 1 ) );
		
		base.Enable();
		
		dash.SetActive( true );
	}
	
	public override void Disable()
	{
		dash.SetActive( false );
		
		base.Disable();
	}
}
