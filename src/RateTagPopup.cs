/*
 * Runs the popup where a player rates and tags a shared level: a thumbnail, name and author, a
 * star control, a grid of tag buttons and a Continue button. Init only stores the manager and the
 * grid size. Every object is created by InitAssets on each Enable and destroyed again in Disable,
 * so each showing gets fresh quads. Update lets the player toggle at most two tags, keeping their
 * indices in tagsActive. Continue sends the rounded star rating and those tags to the database
 * only when one or two tags are chosen, then moves to the shared levels menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class RateTagPopup : Menu
{
	private GUIQuad quit;
	private GUIQuad image;
	private GUIQuad background;
	private GUIQuad stars;
	
	private GameObject rateTagPopup;
	
	/// <summary>
	/// Sized by NUMBER_OF_TAGS but filled by the 4 by 2 loop in InitAssets (indices 0 to 7); Update
	/// walks the whole array, so both sizes must match.
	/// </summary>
	private GUIQuad[] tags = new GUIQuad[GlobalData.NUMBER_OF_TAGS];
	private GameObject[] dashes = new GameObject[2];
	
	private int horizontal = 10;
	private int vertical = 2;
	
	private int horizontalBG = 30;
	private int verticalBG = 22;
	
	/// <summary>
	/// Left start of each tag row; the second row starts 0.06 further right, and the placement loop
	/// lowers it by one tag height.
	/// </summary>
	private Vector3 baseTagPositionRow1 = new Vector3( -0.56f, -2.3f, 0f );
	private Vector3 baseTagPositionRow2 = new Vector3( -0.5f, -2.3f, 0f );
	private float tagOffset = 0.02f;
	/// <summary>
	/// Index of the tag being placed, row * horiSides + column; stays -1 until InitAssets runs.
	/// </summary>
	private int currentTag = -1;
	
	/// <summary>
	/// Selected tag indices in click order; Update never lets it hold more than two, and Enable
	/// clears it.
	/// </summary>
	private List<int> tagsActive = new List<int>();
	
    private string message = string.Empty;
    private string postMessage = string.Empty;

	public override void Init(MenuManager _manager)
	{
		manager = _manager;
		
		InitPrefabs();
		
		// Tag grid shape: 4 columns by 2 rows, read by the placement loop in InitAssets.
		horiSides = 4;
		vertSides = 2;
	}
	
	public void InitAssets()
	{
		MenuManager.Instance.SetPopupCamera();
		
		rateTagPopup = new GameObject();
		rateTagPopup.name = "rateTagPopup";
		rateTagPopup.transform.parent = manager.PopupHolder.transform;
		
		UpdateScreen();
		
		quit = InitButton( rateTagPopup.transform, quit, quadPrefab, new Vector3( 0f, -1.9f, 0f ), popupItemDepth, horizontal, vertical, 1, 1, true, "QUIT");
		AddText( quit.transform.position, "CONTINUE", "Continue", GlobalData.Scale( 34 ), GUIItem.NormalTextColor, quit.transform );
		
		InitPopupBackground( rateTagPopup.transform, horizontalBG, verticalBG, popupBackgroundDepth );
		
		GUIQuads.Add( image = ((GameObject)GameObject.Instantiate( quadPrefab )).transform.GetComponent<GUIQuad>() );
		image.Init( rateTagPopup.transform, "image", SetPositionMiddle( 0.5f, 0.5f, 6f, 4.6f, image ) );

		horiImageSides = vertImageSides = 7;
		
		// Subtracting a y of -1.325 moves the frame up 1.325, which is 0.8 higher than in the
		// other popups and leaves room for the tag rows below.
		InitImageRectangle( image, popup.transform.position - new Vector3( 1.525f, -1.525f + 0.2f, 0f ), horiImageSides, vertImageSides, image.transform.localScale.x, image.transform.localScale.y );
		image.Depth = popupItemDepth;
		
		GUIQuads.Add( background = GUIItem.AddBackgroundSquare( rateTagPopup, 0 ) );
        SetPositionMiddle( 0.5f, 0.5f, 100f, 100f, background );
        background.Depth = backgroundDepth;
		
		InitTextField( rateTagPopup, 2 );
		textField.SetPosition( textField.transform.position + new Vector3( 0.93f, 1.808f, 0f ) );
		AddTextFieldText( new Vector3( 1.45f, -0.15f, 0f ), new Vector3( 1.45f, 0.1f, 0f ), new Vector3( 1f, 0.1f, 0f ) );
		
		dashes[0] = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/GUI/DashLineLarge") );
		dashes[0].transform.position = popup.transform.position - new Vector3( 0f, -0.3f, 0.5f );
		dashes[0].transform.parent = rateTagPopup.transform;
		
		dashes[1] = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/GUI/DashLineLarge") );
		dashes[1].transform.position = popup.transform.position - new Vector3( 0f, 1.4f, 0.5f );
		dashes[1].transform.parent = rateTagPopup.transform;
		
		// Both labels are parented to the text field, so they move with it.
		AddText( popup.transform.position - new Vector3( 0f, -0.08f, 0f ), "TAG", "Tag this level:", GlobalData.Scale( 28 ), GUIItem.NormalTextColor, textField.transform );
		AddText( textField.transform.position - new Vector3( 1.45f, 0.54f, 0f ), "RATE", "Rate this level:", GlobalData.Scale( 28 ), GUIItem.NormalTextColor, textField.transform );
		UpdateText( "RATE", TextAnchor.MiddleLeft );
		
		GUIQuads.Add( stars = GUIItem.InitStars( 3, true ) );
		// The second SetPosition replaces the centred spot with a fixed one, and UpdateBounds runs
		// after that final move so the click area matches what is drawn.
		stars.SetPosition( SetPositionMiddle( 0.5f, 0.5f, 2.5f, 2.5f, stars ) );
		stars.SetPosition( new Vector3( 3.2f, -1.05f, 0f ) );
        stars.transform.parent = rateTagPopup.transform;
		// The quad's own renderer is hidden; clicks reach its Stars component in Update, which
		// also supplies Rating.
		stars.renderer.enabled = false;
		stars.Depth = popupItemDepth;
		stars.GetComponent<Stars>().UpdateBounds();
		
		for( vertIter = 0; vertIter < vertSides; vertIter++ )
		{
			for( horiIter = 0; horiIter < horiSides; horiIter++ )
			{
				// Row-major index: row 1, column 2 gives 1 * 4 + 2 = 6.
				currentTag = vertIter * horiSides + horiIter;
				
				GUIQuads.Add( tags[currentTag] = GUIItem.InitTag( currentTag, 1.7f ) );
				tags[currentTag].transform.parent = rateTagPopup.transform;
				
				if( horiIter == 0 )
				{
					// The first tag in a row starts half its own width right of the row base, and
					// its y is base.y minus one tag height per row minus tagOffset.
					tags[currentTag].transform.position = ( vertIter == 0 ? baseTagPositionRow1 : baseTagPositionRow2 ) + new Vector3( tags[currentTag].transform.localScale.x * 0.5f * GlobalData.INGAME_TILE_SIZE.x, -( tags[currentTag].transform.localScale.y * GlobalData.INGAME_TILE_SIZE.y * vertIter + tagOffset ), 0f );
				}
				else
				{
					// Each later tag goes half the previous tag's width plus half its own width to
					// the right of the previous one, plus tagOffset, so tags of different widths
					// keep an even 0.02 gap.
					tags[currentTag].transform.position = tags[currentTag-1].transform.position + new Vector3( ( tags[currentTag-1].transform.localScale.x + tags[currentTag].transform.localScale.x ) * 0.5f * GlobalData.INGAME_TILE_SIZE.x + tagOffset, 0f, 0f );
				}
				
				tags[currentTag].Depth = popupItemDepth;
				// Highlight(true) is the unselected look here; Update switches a tag to
				// Highlight(false) when it is chosen.
				tags[currentTag].Highlight( true );
				tags[currentTag].UpdateBounds( tags[currentTag].transform.position, tags[currentTag].transform.localScale * GlobalData.INGAME_TILE_SIZE.x );
			}
		}
	}
	
	public override void Update()
    {
		for( guiQuadIterator = 0; guiQuadIterator < tags.Length; guiQuadIterator++ )
		{
			tags[guiQuadIterator].CheckPressed( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) );
		}
		quit.CheckPressed( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) );

        if( Input.GetMouseButtonUp( 0 ) )
        {
			// The star control gets every release and updates its own Rating; tags and Continue
			// are checked after it in the same frame.
			stars.GetComponent<Stars>().MouseTouch( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) );
			
			for( guiQuadIterator = 0; guiQuadIterator < tags.Length; guiQuadIterator++ )
			{
				if( tags[guiQuadIterator].MouseTouch( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) ) )
				{
					// Clicking a chosen tag clears it; the same index cannot be added twice.
					if( tagsActive.Contains( guiQuadIterator ) )
					{
						tags[guiQuadIterator].Highlight( true );
						tagsActive.Remove( guiQuadIterator );
					}
					else if( tagsActive.Count < 2 )
					{
						// Only reached with fewer than two chosen, so a third click is ignored
						// until one tag is cleared.
						tags[guiQuadIterator].Highlight( false );
						tagsActive.Add( guiQuadIterator );
						
						// Each tag index plays its own sound, and only when it is chosen, not when
						// it is cleared.
						switch( guiQuadIterator )
						{
						case 0:
							AudioManager.Instance.PlaySound( "TagDifficult" );break;
						case 1:
							AudioManager.Instance.PlaySound( "TagEasy" );break;
						case 2:
							AudioManager.Instance.PlaySound( "TagFun" );break;
						case 3:
							AudioManager.Instance.PlaySound( "TagMustPlay" );break;
						case 4:
							AudioManager.Instance.PlaySound( "TagFast" );break;
						case 5:
							AudioManager.Instance.PlaySound( "TagPuzzle" );break;
						case 6:
							AudioManager.Instance.PlaySound( "TagLame" );break;
						case 7:
							AudioManager.Instance.PlaySound( "TagRubbish" );break;
						}
					}
					
					// With no tag chosen, Continue shows its highlighted state, matching the
					// submit rule below that needs at least one tag.
					if( tagsActive.Count < 1 )
					{
						quit.HighlightChilds( true );
					}
					else
					{
						quit.HighlightChilds( false );
					}
				}
			}
			
			if( quit.MouseTouch( GetPositionFromMouse( Input.mousePosition, popupItemDepth ) ) )
			{
				if( tagsActive.Count == 1 || tagsActive.Count == 2 )
				{
					// Rating is rounded with Mathf.RoundToInt, which rounds halves to even, so 2.5
					// gives 2 and 3.5 gives 4; the second tag is -1 when only one was chosen.
					Database.Instance.RateLevel( Mathf.RoundToInt( stars.GetComponent<Stars>().Rating ), tagsActive[0], tagsActive.Count > 1 ? tagsActive[1] : -1, LevelData.CurrentServerLevel.LevelID );
					LevelData.ServerLevelPlayed = true;
					ToMenu( manager.gameObject.GetComponent<SharedLevelsMenu>() );
				}
			}
		}
	}
	
	private void PostMessage( string levelID, string levelName, string userID, float rating, int tag1, int tag2 )
	{
		manager.CurrentPopup = manager.GetComponent<MessagePopup>();
		manager.CurrentPopup.Enable();
		
		//	Facebook messages
		message = "Earn 10 points by posting \n your rating on Facebook!";
        postMessage = "I just rated a" + ( 
            GameManager.Instance.FacebookSystem.vowels.Contains( GUIItem.TagNames[tag1][0].ToString() ) ? "n " : " " ) + GUIItem.TagNames[tag1] +
            ( tag2 > -1 ? " & " + GUIItem.TagNames[tag2] : string.Empty ) + " level with " + rating.ToString() + " star" + ( rating > 1 ? "s" : string.Empty ) +
            ". Check out '" + levelName + "' (" + levelID + ") by " + userID + ".";
		manager.GetComponent<MessagePopup>().InitRateMessage( message, postMessage, tag2 > -1 );
	}
	
	public override void Enable()
	{
		// Builds new assets on every opening and overwrites the image, stars and tag fields; the
		// previous set is destroyed by Disable.
		InitAssets();
		
		if( GlobalData.AdsEnabled )
		{
			// With ads on, an interstitial is shown and the banner hidden before the popup
			// appears.
			GameManager.Instance.AdvertSystem.ShowInterstitial();
			GameManager.Instance.AdvertSystem.HideBanner();
		}
		
		manager.GetComponent<InGameMenu>().ResetPosition();
		
		dashes[0].SetActive( true );
		dashes[1].SetActive( true );
		
		UpdateText( "LevelName", LevelData.CurrentServerLevel.LevelName );
		UpdateText( "UserName", LevelData.CurrentServerLevel.UserID );
		image.SetTexture( LevelData.CurrentServerLevel.Thumb );
		
		stars.GetComponent<Stars>().Reset();
		
		// Resets the selected look on the newly built tags at the indices chosen last time, then
		// empties the list so the player starts with no tags.
		for( guiQuadIterator = 0; guiQuadIterator < tagsActive.Count; guiQuadIterator++ )
		{
			tags[tagsActive[guiQuadIterator]].Highlight( true );
		}
		
		tagsActive.Clear();
		
		// Continue starts in the highlighted state because no tag is chosen yet.
		quit.HighlightChilds( true );
		
		base.Enable();
	}
	
	public override void Disable()
    {
		// Destroys both dashes and the holder's assets; enabled is set false directly rather than
		// calling base.Disable.
		for( guiQuadIterator = 0; guiQuadIterator < dashes.Length; guiQuadIterator++ )
		{
			Destroy( dashes[guiQuadIterator] );
		}
		
        DestroyAssets( rateTagPopup );
		enabled = false;
    }
}
