using UnityEngine;

/// <summary>
/// Makes a level object rise and sink. Only a raised object acts on balls. Unlinked ones toggle on
/// every tap, linked ones when a ball presses a button. LevelSystem adds this component for cells
/// whose floor value is not 0.
/// </summary>
public class UpDown : MonoBehaviour
{
	/// <summary>
	/// A sunk object is drawn at this part of its size.
	/// </summary>
	const float DOWN_SCALE = 0.5f;
	
	bool up;
	bool startUp;
	bool linked;
	bool cooled;
	Vector3 upScale;
	
	public bool Up { get { return up; } }
	public bool Linked { get { return linked; } }
	/// <summary>
	/// False from the moment the object rises until a ball first heads into it, so an object rising
	/// under a ball does not catch a ball moving away from it.
	/// </summary>
	public bool Cooled { get { return cooled; } }
	
	public void Init(bool _up, bool _linked)
	{
		startUp = _up;
		linked = _linked;
		upScale = transform.localScale;
		ResetState();
	}
	
	public void ResetState()
	{
		up = startUp;
		cooled = true;
		UpdateLook();
	}
	
	public void Cool()
	{
		cooled = true;
	}
	
	public void SignalUpDown()
	{
		up = !up;
		cooled = !up;
		UpdateLook();
	}
	
	void UpdateLook()
	{
		transform.localScale = up ? upScale : new Vector3(upScale.x * DOWN_SCALE, upScale.y * DOWN_SCALE, upScale.z);
	}
}
