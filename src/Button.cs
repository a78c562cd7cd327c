using UnityEngine;

/// <summary>
/// A ball rolling over a button toggles every linked UpDown of the level (floor values 3 and 4,
/// see LevelData). The button stays used for a moment so one pass presses it once.
/// </summary>
public class Button : MonoBehaviour
{
	const float COOL_DOWN = 0.5f;
	
	bool used;
	float usedTime;
	
	public bool Used { get { return used; } }
	
	public void SignalPress()
	{
		used = true;
		usedTime = 0;
		
		foreach(GameObject obj in GameManager.Instance.LevelSystem.UpDownObjects)
		{
			if(obj != null && obj.GetComponent<UpDown>() && obj.GetComponent<UpDown>().Linked)
			{
				obj.GetComponent<UpDown>().SignalUpDown();
			}
		}
		// Raised objects cut the lines they stand on.
		GameManager.Instance.CheckLineCollisions();
		AudioManager.Instance.PlaySound("ObjectUpDown");
	}
	
	public void ResetState()
	{
		used = false;
	}
	
	void Update()
	{
		if(used)
		{
			usedTime += Time.deltaTime;
			if(usedTime > COOL_DOWN)
			{
				used = false;
			}
		}
	}
}
