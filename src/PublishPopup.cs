/*
 * Shows the result of publishing a level: a Continue button, the level's thumbnail, name and user
 * name, and the publish code in a framed box. Init builds every quad once under a holder object
 * parented to the manager's popup holder. Each Enable fills in the code, name and thumbnail, saves
 * the published-level info to disk and updates the publish count and achievements. Update polls
 * the mouse every frame and goes to the user levels menu when the button is released over. Code
 * must be set before Enable, because Enable both shows and saves whatever value it holds.
 */
using UnityEngine;

public class PublishPopup : Menu
{
	private GUIQuad publish;
	private GUIQuad image;
	private GUIQuad codeBG;
	private GUIQuad background;
	
	private GameObject dash;
	
	private GameObject publishPopup;
	
	/// <summary>
	/// Button size in grid cells for InitButton; Enable widens the touch bounds to these plus 2 on
	/// each axis, giving 12 by 4.
	/// </summary>
	private int horizontal = 10;
	private int vertical = 2;
	
	/// <summary>
	/// Panel size in cells passed to InitPopupBackground.
	/// </summary>
	private int horizontalBG = 24;
	private int verticalBG = 14;
	
	/// <summary>
	/// Initial value until the Code setter runs; Enable copies the current value into the on-screen
	/// text and the saved level info.
	/// </summary>
	private string code = "0000";
	
	private string message = string.Empty;
	private string postMessage = string.Empty;
	
	public string Code
	{
		get { return code; }
		set { code = value; }
	}
	
	public override void Init(MenuManager _manager)
	{
		manager = _manager;
		
		publishPopup = new GameObject();
		publishPopup.name = "publishPopup";
		publishPopup.transform.parent = manager.PopupHolder.transform;
		
		InitPrefabs();
		
		UpdateScreen();
		
		publish = InitButton( publishPopup.transform, publish, quadPrefab, new Vector3( 0f, -1f, 0f ), popupItemDepth, horizontal, vertical, 1, 1, true, "PUBLISH");
		AddText( publish.transform.position, "PUBLISH", "Continue", GlobalData.Scale( 34 ), GUIItem.NormalTextColor, publish.transform );
		
		InitPopupBackground( publishPopup.transform, horizontalBG, verticalBG, popupBackgroundDepth );
		
		GUIQuads.Add( image = ((GameObject)GameObject.Instantiate( quadPrefab )).transform.GetComponent<GUIQuad>() );
        GUIQuads.Add( codeBG = ((GameObject)GameObject.Instantiate( quadPrefab )).transform.GetComponent<GUIQuad>() );
		image.Init( publishPopup.transform, "image", SetPositionMiddle( 0.5f, 0.5f, 6f, 4.6f, image ) );
        codeBG.Init( publishPopup.transform, "codeBG", SetPositionMiddle( 0.5f, 0.5f, 1f, 1f, codeBG ) );
		// Only the quad's renderer is hidden; the framed rectangle that InitImageRectangle builds
		// at its position further down is what shows.
		codeBG.renderer.enabled = false;
		
		GUIQuads.Add( background = GUIItem.AddBackgroundSquare( publishPopup, 0 ) );
        SetPositionMiddle( 0.5f, 0.5f, 100f, 100f, background );
        background.Depth = backgroundDepth;
		
		InitTextField( publishPopup, 2 );
		textField.SetPosition( textField.transform.position + new Vector3( 0.93f, 1.008f, 0f ) );
		AddTextFieldText( new Vector3( 1.45f, -0.15f, 0f ), new Vector3( 1.45f, 0.1f, 0f ), new Vector3( 1f, 0.1f, 0f ) );
		
		// Side counts for the thumbnail frame, 7 by 7, passed straight to InitImageRectangle
		// below.
		horiImageSides = vertImageSides = 7;
		
		InitImageRectangle( image, popup.transform.position - new Vector3( 1.525f, -0.525f, 0f ), horiImageSides, vertImageSides, image.transform.localScale.x, image.transform.localScale.y );
		image.Depth = popupItemDepth;
		
		dash = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/GUI/DashLine" ) );
		dash.transform.position = popup.transform.position - new Vector3( 0f, 0.5f, 0.5f );
		dash.transform.parent = publishPopup.transform;
		
        // Placed relative to the text field after the field has been moved, so the code box
        // follows the field's final position.
        codeBG.transform.position = textField.transform.position + new Vector3( 0.62f, -0.85f, 0f );
        InitImageRectangle( codeBG, codeBG.transform.position, 5, 1, 1, 1 );
		// The last entry of imageQuads is enlarged 1.25 times and moved to item depth so it draws
		// at the same depth as the other popup items.
		imageQuads[imageQuads.Count-1].SetScale( new Vector3( 1.25f, 1.25f, 1f ) );
		imageQuads[imageQuads.Count-1].Depth = popupItemDepth;
		
        // Starts with the field's initial value; Enable replaces it with the current code each
        // time the popup opens.
        AddText( codeBG.transform.position, "PUBLISH_CODE", code, GlobalData.Scale( 52 ), GUIItem.NormalTextColor, popup.transform );
        AddText( popup.transform.position, "ICHI_CODE", "Code:", GlobalData.Scale( 52 ), GUIItem.NormalTextColor, popup.transform );
		
        // The code text sits 3 units nearer on z than the code box, so it draws over the box.
        UpdateText( "PUBLISH_CODE", codeBG.transform.position - new Vector3( 0f, 0f, 3f ) );
		UpdateText( "ICHI_CODE", popup.transform.position - new Vector3( 0.55f, -0.22f, 0f ) );
		UpdateText( "ICHI_CODE", TextAnchor.MiddleLeft );
		UpdateText( "ICHI_CODE", TextAlignment.Left );
	}
	
	public override void Update()
    {
		// CheckPressed runs every frame for the pressed look; the action fires only when the mouse
		// button is released while over the button.
		publish.CheckPressed( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) );

        if( Input.GetMouseButtonUp( 0 ) )
        {
            if( publish.MouseTouch( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) ) )
            {
				BackToMenu();
            }
        }
	}
	
	private void PostMessage( string levelID )
	{
		manager.CurrentPopup = manager.GetComponent<MessagePopup>();
		manager.CurrentPopup.Enable();
		
		message = "I just made an awesome level in Ichi!\nCheck out '" + (manager.CurrentMenu as LevelEditorMenu).LevelName + "' (" + levelID + ")\nby " + HandleData.UserName;
		postMessage = "I just made an awesome level in Ichi! Check out '" + (manager.CurrentMenu as LevelEditorMenu).LevelName + "' (" + levelID + ") by " + HandleData.UserName;
		manager.GetComponent<MessagePopup>().InitLevelMessage( message, postMessage );
	}
	
	private void BackToMenu()
    {
		ToMenu( manager.gameObject.GetComponent<UserLevelsMenu>() );
    }
	
	public override void Enable()
	{
		UpdateText( "PUBLISH_CODE", code );
		// The as casts expect the manager's current menu to be the LevelEditorMenu; any other menu
		// makes them null.
		UpdateText( "LevelName", (manager.CurrentMenu as LevelEditorMenu).LevelName );
		UpdateText( "UserName", HandleData.UserName );
		
		image.SetTexture( LevelData.TempThumb );
		
		// Runs on every Enable, so each opening writes the info for the editor's SaveIndex slot
		// with the current code and counts one more published level before achievements are
		// checked.
		SaveLevel.SavePublishedLevelInfoToFolder( (manager.CurrentMenu as LevelEditorMenu).SaveIndex, (manager.CurrentMenu as LevelEditorMenu).LevelName, code );
		HandleData.LevelsPublished++;
		Achievements.CheckAchievements();
		Achievements.UpdateScore();
		
		dash.SetActive( true );
		
		// With ads on, the whole popup moves up by the camera offset; without ads it sits at the
		// origin.
		if( GlobalData.AdsEnabled )
		{
			publishPopup.transform.position = new Vector3( 0f, GlobalData.CAMERA_LITE_OFFSET, 0f );
		}
		else
		{
			publishPopup.transform.position = Vector3.zero;
		}
		
		// Touch area is one cell larger on each side than the drawn 10 by 2 button.
		publish.SetBoundsScale( new Vector3( horizontal + 2, vertical + 2, 1 ) );
		
		base.Enable();
	}
	
	public override void Disable()
	{
		// Returns to the editor only while the editor is still in publish mode; otherwise the
		// popup just hides its dash and closes.
		if( LevelEditorManager.Instance.GetComponent<LevelEditorMenu>().PublishMode )
		{
			LevelEditorManager.Instance.GetComponent<LevelEditorMenu>().BackToLevelEditor();
		}
		
		dash.SetActive( false );
		
		base.Disable();
	}
}
