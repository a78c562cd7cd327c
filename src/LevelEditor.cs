/*
 * Wraps two-dimensional int, GameObject and bool grids in small classes indexed row first as (y,
 * x), and keeps the editor flag that HandleData saves and restores.
 */
using UnityEngine;

public class IntArray
{
	public int[,] array;
	
	/// <summary>
	/// Sizes are given as rows then columns, and indices outside them throw
	/// IndexOutOfRangeException.
	/// </summary>
	public IntArray( int y, int x)
	{
		array = new int[y, x];
	}
	
	public void SetIndex(int y, int x, int index)
	{
		array[y,x] = index;
	}
	
	public int GetIndex(int y, int x)
	{
		return array[y,x];
	}
}

public class GOArray
{
	public GameObject[,] array;
	
	public GOArray( int y, int x)
	{
		array = new GameObject[y, x];
	}
	
	public void SetObject(int y, int x, GameObject obj)
	{
		array[y,x] = obj;
	}
	
	public GameObject GetObject(int y, int x)
	{
		return array[y,x];
	}
}

public class BoolArray
{
	public bool[,] array;
	
	public BoolArray( int y, int x)
	{
		array = new bool[y, x];
	}
	
	public void SetValue(int y, int x, bool _value)
	{
		array[y,x] = _value;
	}
	
	public bool GetValue(int y, int x)
	{
		return array[y,x];
	}
}

/// <summary>
/// Whether the player may use the level editor; saved by HandleData.
/// </summary>
public static class LevelEditor
{
	/// <summary>
	/// Stays false until HandleData reads an EditorUnlocked line.
	/// </summary>
	static bool editorUnlocked = false;
	
	public static bool EditorUnlocked
	{
		get{return editorUnlocked;}
		set{editorUnlocked = value;}
	}
}
