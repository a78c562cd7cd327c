using UnityEngine;

/// <summary>
/// A stopwatch counting up to a limit. It only advances while started and registered with a
/// TimerSystem, which calls Update once a frame. Reaching the limit does not stop it; callers
/// poll ExceedsLimit, which can also wind it back to zero.
/// </summary>
public class Timer
{
	private float limit;
	private float time;
	private bool started;
	
	/// <summary>
	/// The system this timer is registered with, or null before Initialize and after Remove.
	/// </summary>
	private TimerSystem system;
	
	public bool Initialized
	{
		get { return system != null; }
	}
	
	public Timer(float _limit)
	{
		limit = _limit;
	}
	
	/// <summary>
	/// Registers with the TimerSystem on GameManager's GameObject, so GameManager.Instance must
	/// exist (it is set in its Awake).
	/// </summary>
	public void Initialize()
	{
		HardInitialize(GameManager.Instance.gameObject.GetComponent<TimerSystem>());
	}
	
	/// <summary>
	/// Registers with the given system; a timer registered before moves over, so it is never
	/// updated twice a frame.
	/// </summary>
	public void HardInitialize(TimerSystem _system)
	{
		Remove();
		system = _system;
		system.AddTimer(this);
	}
	
	public void Remove()
	{
		if (system != null)
		{
			system.RemoveTimer(this);
		}
		system = null;
	}
	
	public void Update()
	{
		if (started)
		{
			time += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// True once the time has reached the limit. With reset the time goes back to zero when it
	/// has, and the timer keeps running if it was started.
	/// </summary>
	public bool ExceedsLimit(bool reset)
	{
		if (time >= limit)
		{
			if (reset)
			{
				time = 0f;
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Elapsed part of the limit, from 0 to 1 (1 for a zero limit).
	/// </summary>
	public float GetPercentage()
	{
		if (limit <= 0f)
		{
			return 1f;
		}
		return Mathf.Clamp01(time / limit);
	}
	
	public float GetTime()
	{
		return time;
	}
	
	public void SetTime(float _time)
	{
		time = _time;
	}
	
	public void SetLimit(float _limit)
	{
		limit = _limit;
	}
	
	public bool GetStart()
	{
		return started;
	}
	
	public void SetStart(bool start)
	{
		started = start;
	}
	
	/// <summary>
	/// Back to zero; whether it runs is left as it was.
	/// </summary>
	public void Reset()
	{
		time = 0f;
	}
}
