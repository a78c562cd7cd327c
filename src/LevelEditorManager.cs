using UnityEngine;

/// <summary>
/// Edits the level in LevelData's layers on the board, which GameManager's LevelSystem shows in
/// editor mode. Sits on the "LevelEditorManager" object with the LevelEditorMenu, whose palette
/// picks the Tool. A tap on a cell puts the tool's object there, a tap on the same object turns it
/// a quarter, and the eraser takes it away. The UpDown tool raises the object on the cell and then
/// steps its floor value through the four UpDown kinds (see the top of LevelData.cs).
/// </summary>
public class LevelEditorManager : MonoBehaviour
{
	/// <summary>
	/// Tools 0 to 11 are the objects in Entity.EntityType order (layer value tool + 1).
	/// </summary>
	public const int UPDOWN_TOOL = 12;
	public const int ERASER_TOOL = 13;
	public const int NUM_TOOLS = 14;
	
	private const int BALL = (int)Entity.EntityType.BALL + 1;
	
	private static LevelEditorManager instance = null;
	public static LevelEditorManager Instance { get { return instance; } }
	
	private int tool = (int)Entity.EntityType.WALL;
	
	public int Tool
	{
		get { return tool; }
		set { tool = value; }
	}
	
	private void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// Init(true) shows LevelData's layers on the board for editing; Init(false) takes the edited
	/// level off the board, if there is one.
	/// </summary>
	public void Init(bool startEditing)
	{
		if (startEditing)
		{
			GameManager.Instance.LevelSystem.BuildLevel(true);
			GameManager.Instance.CurrentGameState = GameManager.GameState.EDITOR;
		}
		else if (GameManager.Instance.LevelSystem.EditorMode)
		{
			GameManager.Instance.LevelSystem.ClearLevel();
			GameManager.Instance.CurrentGameState = GameManager.GameState.MENU;
		}
	}
	
	public void EditCell(int row, int column)
	{
		IntArray objects = LevelData.LevelObjectsLayer;
		IntArray rotation = LevelData.LevelObjectsRotation;
		IntArray floor = LevelData.FloorObjectsLayer;
		int value = objects.GetIndex(row, column);
		
		if (tool == ERASER_TOOL)
		{
			objects.SetIndex(row, column, 0);
			rotation.SetIndex(row, column, 0);
			floor.SetIndex(row, column, 0);
		}
		else if (tool == UPDOWN_TOOL)
		{
			// UpDown is a part of another object; balls have none.
			if (value == 0 || value == BALL)
			{
				return;
			}
			floor.SetIndex(row, column, floor.GetIndex(row, column) % 4 + 1);
		}
		else if (value == tool + 1)
		{
			rotation.SetIndex(row, column, (rotation.GetIndex(row, column) + 1) % 4);
		}
		else
		{
			objects.SetIndex(row, column, tool + 1);
			rotation.SetIndex(row, column, 0);
			if (tool + 1 == BALL)
			{
				floor.SetIndex(row, column, 0);
			}
		}
		
		GameManager.Instance.LevelSystem.RefreshCell(row, column);
	}
	
	/// <summary>
	/// The level plays from its start, still in editor mode, so its end opens TestCompletePopup.
	/// </summary>
	public void StartTestPlay()
	{
		GameManager.Instance.Deaths = 0;
		GameManager.Instance.CurrentGameState = GameManager.GameState.INGAME;
		GameManager.Instance.LevelSystem.ResetLevel();
	}
	
	/// <summary>
	/// Puts the level back as it was built and keeps it still for editing.
	/// </summary>
	public void StopTestPlay()
	{
		GameManager.Instance.CurrentGameState = GameManager.GameState.EDITOR;
		GameManager.Instance.LevelSystem.ResetLevel();
	}
}
