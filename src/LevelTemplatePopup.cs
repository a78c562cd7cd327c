/*
 * Shows six level-template thumbnails in a 3 by 2 grid plus a Close button. Choosing a thumbnail
 * stores its index in LevelData.CurrentTemplate and switches to the level editor menu. Init builds
 * only the frame; the thumbnails are built by PreInitLevelButtons from
 * LevelData.TemplateTextAssets and destroyed by RemoveLevelButtons. Update indexes levelQuads 0 to
 * 5 directly, so the buttons must be built before the popup updates.
 */
using UnityEngine;

public class LevelTemplatePopup : Menu {
	private GUIQuad close;
	private GUIQuad background;
	
	private GameObject dash;
	
	private GUIQuad tempRemoveQuad;
	
	private GameObject levelTemplatePopup;
	
	/// <summary>
	/// Loop counters kept separate from the ones InitLevelButtons uses.
	/// </summary>
	private int vertRemoveIter;
	private int horiRemoveIter;
	private int currentRemoveLevel;
	
	private int horizontal = 10;
	private int vertical = 2;
	private int horizontalBG = 24;
	private int verticalBG = 16;
	
	public override void Init(MenuManager _manager){
		manager = _manager;
		
		levelTemplatePopup = new GameObject();
		levelTemplatePopup.name = "levelTemplatePopup";
		levelTemplatePopup.transform.parent = manager.PopupHolder.transform;

		InitPrefabs();
		UpdateScreen();
		
		close = InitButton(levelTemplatePopup.transform, close,
			quadPrefab, 
			new Vector3(0,-1.33f,0),
			errorPopupItemDepth, horizontal, vertical, 1, 1,
			true, "CLOSE");
		AddText(close.transform.position, "CLOSE", "Close", GlobalData.Scale(34),
			GUIItem.NormalTextColor, close.transform);

		InitPopupBackground(levelTemplatePopup.transform, horizontalBG, verticalBG, errorPopupBackgroundDepth);
				
		numHorizontal = 3;
		numVertical = 2;
		// At a screen_resolution of 4/3 this gives 0.325. Wider ratios shrink it, which pulls the
		// three columns closer together.
		horiWidth = 0.325f/(GlobalData.screen_resolution/(4f/3f));
		vertHeight = 0.21f;
		vertOffset = 0.333f;
		
		horiSides = 3;
		vertSides = 3;

		// With 3 columns and 2 rows this is 6, matching the fixed count used in Update.
		factor = numVertical*numHorizontal;
		
		GUIQuads.Add(background = GUIItem.AddBackgroundSquare(levelTemplatePopup,0));
		SetPositionMiddle(0.5f, 0.5f, 100, 100, background);
		background.Depth = backgroundDepth;
		
		AddText(popup.transform.position + new Vector3(0,1.525f,0), "CHOOSE", "Choose a level template:",
			GlobalData.Scale(28), GUIItem.NormalTextColor, popup.transform);
		
		dash = (GameObject)Instantiate(Resources.Load("Prefabs/GUI/DashLine"));
		dash.transform.position = popup.transform.position-new Vector3(0,0.825f,0.5f);
		dash.transform.parent = levelTemplatePopup.transform;
	}
	
	protected override void InitLevelButtons(Transform parent){
		for(vertIter=0; vertIter<numVertical; vertIter++){
			for(horiIter=0; horiIter<numHorizontal; horiIter++){
				// Row-major index into the templates, so row 1, column 2 gives 2 + 3·1 = 5.
				currentLevel = horiIter+numHorizontal*vertIter;
				GUIQuads.Add(tempLevelQuad = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
				tempLevelQuad.transform.localScale = new Vector3(3f, 2.3f, 1f);
				
				GUIItem.AddRectangleButton(horiSides, vertSides, tempLevelQuad.gameObject, 3f, 2.3f, 0, 1);
				
				// With horiWidth 0.325, the columns sit at x = 0.3375, 0.5 and 0.6625. The rows
				// sit at y = 0.333 and 0.543 (0.333 + 0.21·vertIter).
				tempLevelQuad.Init(parent, "thumbnail",
					GameManager.Instance.ThumbnailSystem.GetThumbnail(LevelData.TemplateTextAssets[currentLevel].text, false, false),
					SetPositionMiddle((1-horiWidth)*0.5f+(numHorizontal>1?horiWidth/(numHorizontal-1f):0)*horiIter,
					                                           vertOffset+vertHeight/(numVertical-1f)*vertIter,
					                                           tempLevelQuad.transform.localScale.x, tempLevelQuad.transform.localScale.y, tempLevelQuad));
				tempLevelQuad.Depth = errorPopupItemDepth;
				// Touch bounds are 5 by 5, two larger than the 3 by 3 sides passed above.
				tempLevelQuad.SetBoundsScale(new Vector3(horiSides+2, vertSides+2, 0));
				
				tempLevelQuad.Disable();
				levelQuads.Add(tempLevelQuad);
			}
		}
		System.GC.Collect();
	}
	
	
	public void RemoveLevelButtons(){
		for(vertRemoveIter=0; vertRemoveIter<numVertical; vertRemoveIter++){
			for(horiRemoveIter=0; horiRemoveIter<numHorizontal; horiRemoveIter++){
				currentRemoveLevel = horiRemoveIter+numHorizontal*vertRemoveIter;
				// Skips indexes with no built button, so calling this before anything is built, or
				// twice, does nothing for the missing ones.
				if(levelQuads.Count > currentRemoveLevel){
					tempRemoveQuad = levelQuads[currentRemoveLevel];
					GUIQuads.Remove(tempRemoveQuad);
					// Destroys the texture and material explicitly before the object so they are
					// released along with the thumbnail.
					DestroyImmediate(tempRemoveQuad.Material.mainTexture);
					DestroyImmediate(tempRemoveQuad.Material);
					DestroyImmediate(tempRemoveQuad.gameObject);
				}
			}
		}
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		// Emptying the list lets the next PreInitLevelButtons call fill it again from index 0.
		levelQuads.Clear();
		
	}
	
	public override void Update(){
		for(levelIter=0; levelIter<6; levelIter++){
			levelQuads[levelIter].CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
		}
		
		close.CheckPressed(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth));
		
		if(Input.GetMouseButtonUp(0)){
			for(levelIter=0; levelIter<6; levelIter++){
				if(levelQuads[levelIter].MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth))){
					// levelIter equals the grid index, so it is also the template's index in
					// LevelData.TemplateTextAssets.
					LevelData.CurrentTemplate = levelIter;
					ToMenu(LevelEditorManager.Instance.gameObject.GetComponent<LevelEditorMenu>());
				}
			}
			if(close.MouseTouch(GetPositionFromMouse(Input.mousePosition, errorPopupItemDepth))){
				manager.CurrentPopup = null;
			}
		}
	}
	
	public void PreInitLevelButtons(){
		InitLevelButtons(levelTemplatePopup.transform);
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
