using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the level in LevelData's three layers on the board, resets it for another try and
/// clears it. Cell (row r, column c) is centred at GetCellPosition(r, c), about (0.2c, -0.2r).
/// Level objects sit in LevelGameObjects by cell, balls only in LevelObjects (and
/// GameManager.BallObjects).
/// For the level editor: BuildLevel(true) shows LevelData's layers with EditorMode on (set
/// GameManager.CurrentGameState to EDITOR to keep it still, to INGAME to test play it; the end of a
/// level in editor mode opens TestCompletePopup). After changing a cell of the layers,
/// RefreshCell(row, column) rebuilds that cell. GetCell turns a board position into a cell.
/// </summary>
public class LevelSystem
{
	/// <summary>
	/// Objects sit this far inside their cell, so that Ball's truncating cell lookup of a ball
	/// lined up with them never falls into the cell before.
	/// </summary>
	const float CELL_NUDGE = 0.001f;
	const float OBJECT_Z = 0f;
	const float BALL_Z = -3f;
	
	/// <summary>
	/// What ResetLevel puts back.
	/// </summary>
	class StartState
	{
		public GameObject obj;
		public int row, column;
		public Vector3 position;
		public Vector3 eulerAngles;
		public Entity.Direction direction;
		public Transform smudge;
		public Vector3 smudgePosition;
	}
	
	GOArray levelGameObjects = new GOArray(GlobalData.ROWS, GlobalData.COLUMNS);
	List<GameObject> levelObjects = new List<GameObject>();
	List<GameObject> rotatorObjects = new List<GameObject>();
	List<GameObject> upDownObjects = new List<GameObject>();
	List<StartState> startStates = new List<StartState>();
	List<GameObject> disableList = new List<GameObject>();
	GameObject levelHolder;
	GameObject dynamicObjects;
	bool editorMode;
	
	/// <summary>
	/// The level objects by cell [row, column]; balls are not in it.
	/// </summary>
	public GOArray LevelGameObjects { get { return levelGameObjects; } }
	/// <summary>
	/// Parent of what the play adds: split balls and the smudges of broken blocks.
	/// </summary>
	public GameObject DynamicObjects { get { return dynamicObjects; } }
	/// <summary>
	/// Every object of the level, balls and split balls included.
	/// </summary>
	public List<GameObject> LevelObjects { get { return levelObjects; } }
	public List<GameObject> RotatorObjects { get { return rotatorObjects; } }
	public List<GameObject> UpDownObjects { get { return upDownObjects; } }
	/// <summary>
	/// The level is the editor's (BuildLevel(true)).
	/// </summary>
	public bool EditorMode { get { return editorMode; } }
	
	/// <summary>
	/// True once every ring of a level with rings is collected or on its way out.
	/// </summary>
	public bool LevelComplete
	{
		get
		{
			bool rings = false;
			foreach(StartState state in startStates)
			{
				if(state.obj.GetComponent<Entity>().Type == Entity.EntityType.RING)
				{
					rings = true;
					if(state.obj.activeSelf && !disableList.Contains(state.obj))
					{
						return false;
					}
				}
			}
			return rings;
		}
	}
	
	public LevelSystem()
	{
		levelHolder = new GameObject("Level");
		dynamicObjects = new GameObject("DynamicObjects");
	}
	
	public static Vector3 GetCellPosition(int row, int column)
	{
		return new Vector3(GlobalData.INGAME_TILE_SIZE.x * column + CELL_NUDGE, -(GlobalData.INGAME_TILE_SIZE.y * row + CELL_NUDGE), OBJECT_Z);
	}
	
	/// <summary>
	/// The cell whose centre is nearest to position; false off the board.
	/// </summary>
	public static bool GetCell(Vector3 position, out int row, out int column)
	{
		column = Mathf.RoundToInt(position.x / GlobalData.INGAME_TILE_SIZE.x);
		row = Mathf.RoundToInt(-position.y / GlobalData.INGAME_TILE_SIZE.y);
		return row >= 0 && row < GlobalData.ROWS && column >= 0 && column < GlobalData.COLUMNS;
	}
	
	/// <summary>
	/// Clears the board and builds LevelData's layers on it. Leaves the game state alone.
	/// </summary>
	public void BuildLevel(bool _editorMode)
	{
		ClearLevel();
		editorMode = _editorMode;
		
		for(int row = 0; row < GlobalData.ROWS; row++)
		{
			for(int column = 0; column < GlobalData.COLUMNS; column++)
			{
				PlaceObject(row, column);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds one cell from the layers, after the editor changed it.
	/// </summary>
	public void RefreshCell(int row, int column)
	{
		for(int i = startStates.Count - 1; i >= 0; i--)
		{
			if(startStates[i].row == row && startStates[i].column == column)
			{
				RemoveObject(startStates[i].obj);
				startStates.RemoveAt(i);
			}
		}
		levelGameObjects.SetObject(row, column, null);
		PlaceObject(row, column);
	}
	
	void PlaceObject(int row, int column)
	{
		int value = LevelData.LevelObjectsLayer.GetIndex(row, column);
		if(value <= 0 || value > LevelData.LevelPrefabs.Length)
		{
			return;
		}
		int direction = LevelData.LevelObjectsRotation.GetIndex(row, column) % 4;
		int floor = LevelData.FloorObjectsLayer.GetIndex(row, column);
		
		// A ball's Awake attaches a line and joins GameManager.BallObjects.
		GameObject obj = (GameObject)Object.Instantiate(LevelData.LevelPrefabs[value - 1]);
		obj.name = LevelData.LevelPrefabs[value - 1].name;
		bool ball = obj.GetComponent<Ball>() != null;
		
		obj.transform.parent = levelHolder.transform;
		Vector3 position = GetCellPosition(row, column);
		obj.transform.position = new Vector3(position.x, position.y, ball ? BALL_Z : OBJECT_Z);
		obj.transform.eulerAngles = new Vector3(0, 180, 90f * direction);
		obj.GetComponent<Entity>().CurrentDirection = (Entity.Direction)direction;
		
		if(!ball)
		{
			levelGameObjects.SetObject(row, column, obj);
			if(floor > 0)
			{
				obj.AddComponent<UpDown>().Init(floor == 1 || floor == 3, floor >= 3);
				upDownObjects.Add(obj);
			}
		}
		if(obj.GetComponent<Rotator>())
		{
			obj.GetComponent<Rotator>().ResetState();
			rotatorObjects.Add(obj);
		}
		levelObjects.Add(obj);
		
		StartState state = new StartState();
		state.obj = obj;
		state.row = row;
		state.column = column;
		state.position = obj.transform.position;
		state.eulerAngles = obj.transform.eulerAngles;
		state.direction = (Entity.Direction)direction;
		state.smudge = obj.transform.FindChild("smudge");
		if(state.smudge != null)
		{
			state.smudgePosition = state.smudge.localPosition;
		}
		startStates.Add(state);
	}
	
	/// <summary>
	/// Puts the level back as it was built, for another try: split balls go, everything else
	/// returns to its place, direction and height, lines are cleared, and the level waits for the
	/// first tap again, seen through the popup camera. The EDITOR state is kept, any other becomes
	/// INGAME.
	/// </summary>
	public void ResetLevel()
	{
		disableList.Clear();
		MenuManager.Instance.SetPopupCamera();
		
		for(int i = levelObjects.Count - 1; i >= 0; i--)
		{
			if(!IsStartObject(levelObjects[i]))
			{
				RemoveObject(levelObjects[i]);
			}
		}
		
		foreach(StartState state in startStates)
		{
			GameObject obj = state.obj;
			obj.SetActive(true);
			if(state.smudge != null)
			{
				state.smudge.parent = obj.transform;
				state.smudge.localPosition = state.smudgePosition;
			}
			obj.transform.position = state.position;
			obj.transform.eulerAngles = state.eulerAngles;
			obj.GetComponent<Entity>().CurrentDirection = state.direction;
			
			if(obj.GetComponent<Rotator>())
			{
				obj.GetComponent<Rotator>().ResetState();
			}
			if(obj.GetComponent<UpDown>())
			{
				obj.GetComponent<UpDown>().ResetState();
			}
			if(obj.GetComponent<Button>())
			{
				obj.GetComponent<Button>().ResetState();
			}
			if(obj.GetComponent<Ball>())
			{
				obj.GetComponent<Ball>().PreviousCollision = null;
				obj.GetComponent<Ball>().Reset();
			}
		}
		
		GameManager.Instance.ResetAllLines(true);
		GameManager.Instance.LevelStarted = false;
		GameManager.Instance.PopupTimer.SetStart(false);
		GameManager.Instance.PopupTimer.Reset();
		LevelData.ClickCount = 0;
		if(GameManager.Instance.CurrentGameState != GameManager.GameState.EDITOR)
		{
			GameManager.Instance.CurrentGameState = GameManager.GameState.INGAME;
		}
	}
	
	/// <summary>
	/// Takes every level object off the board and leaves editor mode.
	/// </summary>
	public void ClearLevel()
	{
		disableList.Clear();
		for(int i = levelObjects.Count - 1; i >= 0; i--)
		{
			RemoveObject(levelObjects[i]);
		}
		// Smudges of broken blocks.
		for(int i = 0; i < dynamicObjects.transform.childCount; i++)
		{
			dynamicObjects.transform.GetChild(i).gameObject.SetActive(false);
			Object.Destroy(dynamicObjects.transform.GetChild(i).gameObject);
		}
		
		startStates.Clear();
		rotatorObjects.Clear();
		upDownObjects.Clear();
		levelGameObjects = new GOArray(GlobalData.ROWS, GlobalData.COLUMNS);
		editorMode = false;
		
		GameManager.Instance.ResetAllLines(true);
		foreach(GameObject line in GameManager.Instance.LineObjects)
		{
			line.GetComponent<Line>().DetachBall();
		}
	}
	
	/// <summary>
	/// Takes obj out of play once this frame's updates are done (GameManager.LateUpdate calls
	/// Update). A ball leaves the active part of GameManager.BallObjects at once.
	/// </summary>
	public void DisableAtNextOpportunity(GameObject obj)
	{
		if(!disableList.Contains(obj))
		{
			disableList.Add(obj);
		}
		if(GameManager.Instance.BallObjects.Contains(obj))
		{
			GameManager.Instance.BallObjects.Remove(obj);
			GameManager.Instance.BallObjects.Add(obj);
		}
	}
	
	public bool IsDisabling(GameObject obj)
	{
		return disableList.Contains(obj);
	}
	
	/// <summary>
	/// Disables what was asked for; split balls are removed instead.
	/// </summary>
	public void Update()
	{
		foreach(GameObject obj in disableList)
		{
			if(obj == null)
			{
				continue;
			}
			if(!IsStartObject(obj))
			{
				RemoveObject(obj);
			}
			else
			{
				obj.SetActive(false);
			}
		}
		disableList.Clear();
	}
	
	bool IsStartObject(GameObject obj)
	{
		foreach(StartState state in startStates)
		{
			if(state.obj == obj)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Out of every list at once; inactive until it is destroyed at the end of the frame.
	/// </summary>
	void RemoveObject(GameObject obj)
	{
		levelObjects.Remove(obj);
		rotatorObjects.Remove(obj);
		upDownObjects.Remove(obj);
		GameManager.Instance.BallObjects.Remove(obj);
		if(obj != null)
		{
			obj.SetActive(false);
			Object.Destroy(obj);
		}
	}
}
