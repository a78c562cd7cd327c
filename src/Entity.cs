using UnityEngine;

/// <summary>
/// What a level object is, which way it points and how far from its centre it collides. The
/// numbers of EntityType are the indices of LevelData.LevelPrefabs (BALL is 4), and a cell of
/// LevelData.LevelObjectsLayer holds the type plus one (0 is an empty cell). Lines carry an Entity
/// too, only for their direction.
/// </summary>
public class Entity : MonoBehaviour
{
	/// <summary>
	/// Ball.cs counts on these numbers: it adds and subtracts them and compares differences.
	/// </summary>
	public enum Direction
	{
		NORTH = 0,
		EAST = 1,
		SOUTH = 2,
		WEST = 3
	}
	
	public enum EntityType
	{
		WALL = 0,
		TRIANGLE = 1,
		ROTATOR = 2,
		RING = 3,
		BALL = 4,
		SPIKES = 5,
		BREAKABLE_BLOCK = 6,
		SPLITTER = 7,
		TELEPORT1 = 8,
		TELEPORT2 = 9,
		TELEPORT3 = 10,
		BUTTON = 11,
		LINE = 12
	}
	
	// Set by the prefab files.
	EntityType type = EntityType.WALL;
	float collisionSize = 0.08f;
	
	Direction direction = Direction.NORTH;
	
	public EntityType Type { get { return type; } }
	/// <summary>
	/// Half the side of the square the object collides in (the radius for buttons). Any object's
	/// size plus the ball's must stay below 0.2, one cell, or balls react to the next row.
	/// </summary>
	public float CollisionSize { get { return collisionSize; } }
	public Direction CurrentDirection { get { return direction; } set { direction = value; } }
}
