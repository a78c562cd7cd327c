using UnityEngine;

/// <summary>
/// Teleports pair by type: a TELEPORT1 sends the ball to the other TELEPORT1 of the level.
/// </summary>
public class Teleport : MonoBehaviour
{
	/// <summary>
	/// Looked up on every use, so the editor can move teleports freely. Without a partner the
	/// teleport is its own twin and the ball passes through.
	/// </summary>
	public GameObject Twin
	{
		get
		{
			Entity.EntityType type = GetComponent<Entity>().Type;
			foreach(GameObject obj in GameManager.Instance.LevelSystem.LevelObjects)
			{
				if(obj != null && obj != gameObject && obj.GetComponent<Teleport>() && obj.GetComponent<Entity>().Type == type)
				{
					return obj;
				}
			}
			return gameObject;
		}
	}
}
