using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level editor's screen, seen with the popup camera so that the board fills the middle: the
/// palette of LevelEditorManager's tools in the side margins, the level's name field above the
/// board, the back button (SavePopup) and the test button in the top corners. Test goes through
/// MenuManager.StartTransition(null), which calls ActivatePublishMode, and a second time
/// BackToLevelEditor. In that test play (publish mode) only the test button stays. UserLevelsMenu
/// sets SaveIndex and LevelName before the level is shown. Its assets are rebuilt on every Enable
/// and destroyed on Disable.
/// </summary>
public class LevelEditorMenu : Menu
{
	/// <summary>
	/// The name of a level not named yet. "Type to change name" shows while a name field waits for
	/// the first key (Menu.UpdateText clears it then): here once the field is tapped, and in the
	/// popups that let the player type the name (SavePopup, TestCompletePopup). A level named
	/// neither can be published (TestCompletePopup).
	/// </summary>
	public const string NAME_PLACEHOLDER = "Tap here to change";
	private const string TYPING_PLACEHOLDER = "Type to change name";
	
	private GameObject levelEditorMenu;
	/// <summary>
	/// Parent of everything but the test button, hidden in test play.
	/// </summary>
	private GameObject editorItems;
	private GUIQuad test;
	private List<GUIQuad> tools = new List<GUIQuad>();
	
	private bool publishMode;
	private int saveIndex;
	private string levelName = NAME_PLACEHOLDER;
	
	public bool PublishMode { get { return publishMode; } }
	/// <summary>
	/// The save slot the level is written to (SaveLevel).
	/// </summary>
	public int SaveIndex { get { return saveIndex; } set { saveIndex = value; } }
	/// <summary>
	/// Set by the typed name (Menu.UpdateText) here and in the popups; the name field follows.
	/// </summary>
	public string LevelName
	{
		get { return levelName; }
		set
		{
			levelName = value;
			UpdateText("LevelName", value);
		}
	}
	
	public override void Init(MenuManager _manager)
	{
		manager = _manager;
		InitPrefabs();
	}
	
	public void InitAssets()
	{
		levelEditorMenu = new GameObject("levelEditorMenu");
		levelEditorMenu.transform.parent = manager.MenuHolder.transform;
		editorItems = new GameObject("editorItems");
		editorItems.transform.parent = levelEditorMenu.transform;
		
		manager.SetPopupCamera();
		UpdateScreen();
		
		InitBackButton(editorItems.transform);
		back.SetPosition(SetPositionTopLeft(0f, 0f, 3f, 3f, back));
		
		GUIQuads.Add(test = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
		test.Init(levelEditorMenu.transform, "Test", (Texture2D)Resources.Load("Textures/LevelEditor/test"), SetPositionTopRight(1f, 0f, 3f, 3f, test));
		test.SoundEffect = "ButtonPress";
		
		// The field sits in the margin above the board, its hit area kept off the board's top row.
		InitTextField(editorItems, 1);
		textField.SetPosition(GetPosition(0.5f, 0.046f, popupItemDepth));
		textField.SetBoundsScale(new Vector3(horizontalTX + 2, 2f, 1f));
		AddText(textField.transform.position, "LevelName", levelName, GlobalData.Scale(30), Color.white, textField.transform);
		
		// Seven tools a side, in the margins left and right of the board.
		tools.Clear();
		for (int i = 0; i < LevelEditorManager.NUM_TOOLS; i++)
		{
			GUIQuad tool;
			GUIQuads.Add(tool = ((GameObject)Instantiate(quadPrefab)).transform.GetComponent<GUIQuad>());
			tool.Init(editorItems.transform, "Tool" + ToolName(i), ToolTexture(i), GetPosition(i < 7 ? 0.055f : 0.945f, 0.19f + 0.12f * (i % 7), menuItemDepth));
			tool.SetScale(new Vector3(2.5f, 2.5f, 1f));
			tool.SetBoundsScale(new Vector3(3f, 3f, 1f));
			tool.SoundEffect = "ItemPress";
			if (ToolTexture(i) == null)
			{
				AddText(tool.transform.position, "Tool" + ToolName(i), ToolName(i), GlobalData.Scale(18), GUIItem.NormalTextColor, tool.transform);
			}
			tools.Add(tool);
		}
		tools[LevelEditorManager.Instance.Tool].Highlight(true);
	}
	
	/// <summary>
	/// The object's type name, UPDOWN or ERASER.
	/// </summary>
	private string ToolName(int tool)
	{
		switch (tool)
		{
		case LevelEditorManager.UPDOWN_TOOL:
			return "UPDOWN";
		case LevelEditorManager.ERASER_TOOL:
			return "ERASER";
		default:
			return ((Entity.EntityType)tool).ToString();
		}
	}
	
	/// <summary>
	/// The object's look (LevelData.Materials follows EntityType, with the ball's editor look at
	/// 16); null for UpDown and the eraser, which are labelled instead.
	/// </summary>
	private Texture2D ToolTexture(int tool)
	{
		if (tool >= LevelEditorManager.UPDOWN_TOOL)
		{
			return null;
		}
		Material material = LevelData.Materials[tool == (int)Entity.EntityType.BALL ? 16 : tool];
		return material != null ? material.mainTexture as Texture2D : null;
	}
	
	public override void Update()
	{
		// Popups and transitions have the input.
		if (levelEditorMenu == null || manager.CurrentPopup != null || !GameManager.Instance.InputSystem.InputEnabled)
		{
			return;
		}
		
		Vector3 mouse = GetPositionFromMouse(Input.mousePosition, menuItemDepth);
		test.CheckPressed(mouse);
		if (publishMode)
		{
			if (Input.GetMouseButtonUp(0) && test.MouseTouch(mouse))
			{
				manager.StartTransition(null);
			}
			return;
		}
		
		back.CheckPressed(mouse);
		textField.CheckPressed(mouse);
		for (int i = 0; i < tools.Count; i++)
		{
			tools[i].CheckPressed(mouse);
		}
		
		if (textMode)
		{
			UpdateText("LevelName");
			if (Input.inputString.IndexOf('\n') >= 0 || Input.inputString.IndexOf('\r') >= 0)
			{
				StopTyping();
			}
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			if (textField.MouseTouch(mouse))
			{
				textMode = true;
				StartTyping();
				return;
			}
			StopTyping();
			
			if (test.MouseTouch(mouse))
			{
				manager.StartTransition(null);
			}
			else if (back.MouseTouch(mouse))
			{
				OpenSavePopup();
			}
			else
			{
				for (int i = 0; i < tools.Count; i++)
				{
					if (tools[i].MouseTouch(mouse))
					{
						tools[LevelEditorManager.Instance.Tool].Highlight(false);
						LevelEditorManager.Instance.Tool = i;
						tools[i].Highlight(true);
						return;
					}
				}
				
				int row, column;
				if (LevelSystem.GetCell(mouse, out row, out column))
				{
					LevelEditorManager.Instance.EditCell(row, column);
				}
			}
		}
	}
	
	/// <summary>
	/// Readies the name for typing, here or in a popup.
	/// </summary>
	private void StartTyping()
	{
		if (levelName == NAME_PLACEHOLDER)
		{
			LevelName = TYPING_PLACEHOLDER;
		}
	}
	
	/// <summary>
	/// A name left empty goes back to the placeholder.
	/// </summary>
	private void StopTyping()
	{
		textMode = false;
		if (levelName == string.Empty || levelName == TYPING_PLACEHOLDER)
		{
			LevelName = NAME_PLACEHOLDER;
		}
	}
	
	/// <summary>
	/// SavePopup was built for the menu camera, and shows the level as it is now.
	/// </summary>
	private void OpenSavePopup()
	{
		StartTyping();
		LevelData.UpdateTempThumb();
		manager.SetCamera();
		manager.CurrentPopup = manager.GetComponent<SavePopup>();
		manager.CurrentPopup.Enable();
	}
	
	/// <summary>
	/// Starts the test play: called by MenuManager while the transition covers the screen.
	/// </summary>
	public void ActivatePublishMode()
	{
		publishMode = true;
		StartTyping();
		editorItems.SetActive(false);
		manager.SetPopupCamera();
		LevelEditorManager.Instance.StartTestPlay();
	}
	
	/// <summary>
	/// Ends the test play, or what followed it (publishing, a failed publish), and edits again.
	/// </summary>
	public void BackToLevelEditor()
	{
		publishMode = false;
		StopTyping();
		editorItems.SetActive(true);
		manager.SetPopupCamera();
		LevelEditorManager.Instance.StopTestPlay();
	}
	
	public override void Enable()
	{
		InitAssets();
		enabled = true;
	}
	
	public override void Disable()
	{
		publishMode = false;
		textMode = false;
		LevelEditorManager.Instance.Init(false);
		DestroyAssets(levelEditorMenu);
		enabled = false;
	}
}
