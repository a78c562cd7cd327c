using UnityEngine;

/// <summary>
/// Draws a level text as a small picture: one square of pixels per cell, row 0 at the top. Raised
/// UpDown objects are drawn darker, sunk ones as floor.
/// </summary>
public class ThumbnailSystem
{
	const int BLOCK = 4;
	const int LARGE_BLOCK = 8;
	
	static readonly Color BACKGROUND = new Color(0.12f, 0.16f, 0.14f, 1f);
	/// <summary>
	/// Indexed by Entity.EntityType.
	/// </summary>
	static readonly Color[] OBJECT_COLORS = {
		new Color(0.85f, 0.85f, 0.85f, 1f),	// wall
		new Color(0.3f, 0.6f, 1f, 1f),		// triangle
		new Color(0.3f, 0.9f, 0.9f, 1f),	// rotator
		new Color(1f, 0.85f, 0.2f, 1f),		// ring
		Color.white,						// ball
		new Color(0.9f, 0.2f, 0.2f, 1f),	// spikes
		new Color(0.65f, 0.45f, 0.25f, 1f),	// breakable block
		new Color(0.85f, 0.35f, 0.85f, 1f),	// splitter
		new Color(0.3f, 0.85f, 0.3f, 1f),	// teleport 1
		new Color(0.2f, 0.6f, 0.2f, 1f),	// teleport 2
		new Color(0.6f, 0.9f, 0.4f, 1f),	// teleport 3
		new Color(1f, 0.55f, 0.1f, 1f)		// button
	};
	static readonly Color FLOOR_COLOR = new Color(0.3f, 0.3f, 0.4f, 1f);
	
	/// <summary>
	/// large draws 8 pixels a cell instead of 4; transparent leaves empty cells clear.
	/// </summary>
	public Texture2D GetThumbnail(string levelData, bool large, bool transparent)
	{
		int block = large ? LARGE_BLOCK : BLOCK;
		IntArray floor = new IntArray(GlobalData.ROWS, GlobalData.COLUMNS);
		IntArray objects = new IntArray(GlobalData.ROWS, GlobalData.COLUMNS);
		IntArray rotation = new IntArray(GlobalData.ROWS, GlobalData.COLUMNS);
		LevelData.ConvertStringToLayers(levelData, floor, objects, rotation);
		
		Texture2D texture = new Texture2D(GlobalData.COLUMNS * block, GlobalData.ROWS * block);
		for(int row = 0; row < GlobalData.ROWS; row++)
		{
			for(int column = 0; column < GlobalData.COLUMNS; column++)
			{
				Color color = transparent ? Color.clear : BACKGROUND;
				int value = objects.GetIndex(row, column);
				int floorValue = floor.GetIndex(row, column);
				
				if(value > 0 && value - 1 < OBJECT_COLORS.Length)
				{
					color = OBJECT_COLORS[value - 1];
				}
				if(floorValue != 0)
				{
					color = (floorValue == 2 || floorValue == 4) ? FLOOR_COLOR : Color.Lerp(color, FLOOR_COLOR, 0.4f);
				}
				FillBlock(texture, block, row, column, color);
			}
		}
		texture.Apply();
		return texture;
	}
	
	void FillBlock(Texture2D texture, int block, int row, int column, Color color)
	{
		int bottom = (GlobalData.ROWS - 1 - row) * block;
		for(int y = 0; y < block; y++)
		{
			for(int x = 0; x < block; x++)
			{
				texture.SetPixel(column * block + x, bottom + y, color);
			}
		}
	}
}
