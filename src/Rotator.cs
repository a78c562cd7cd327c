using UnityEngine;

/// <summary>
/// A triangle that turns a quarter clockwise on every tap. The direction changes at once; the
/// picture follows in ROTATE_TIME.
/// </summary>
public class Rotator : MonoBehaviour
{
	const float ROTATE_TIME = 0.15f;
	
	Entity entity;
	float angle;
	float targetAngle;
	
	void Awake()
	{
		entity = GetComponent<Entity>();
	}
	
	public void SignalRotate()
	{
		entity.CurrentDirection = (Entity.Direction)(((int)entity.CurrentDirection + 1) % 4);
		targetAngle = 90f * (int)entity.CurrentDirection;
	}
	
	/// <summary>
	/// Puts the picture straight on the current direction, after a build or reset.
	/// </summary>
	public void ResetState()
	{
		angle = targetAngle = 90f * (int)entity.CurrentDirection;
		transform.eulerAngles = new Vector3(0, 180, angle);
	}
	
	void Update()
	{
		if(angle != targetAngle)
		{
			// Always turns forwards, across 360 when needed.
			float diff = targetAngle - angle;
			if(diff < 0)
			{
				diff += 360f;
			}
			float step = 90f / ROTATE_TIME * Time.deltaTime;
			if(step >= diff)
			{
				angle = targetAngle;
			}
			else
			{
				angle = (angle + step) % 360f;
			}
			transform.eulerAngles = new Vector3(0, 180, angle);
		}
	}
}
