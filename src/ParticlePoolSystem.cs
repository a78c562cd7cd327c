using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bursts of particles for collected rings, broken blocks and dead balls. Each kind has a few
/// emitters that are reused in turn, kept under the "Particles" object.
/// </summary>
public class ParticlePoolSystem
{
	public enum ParticleType
	{
		RING_COLLECT,
		BLOCK_EXPLOSION,
		PLAYER_DEATH
	}
	
	const int POOL_SIZE = 4;
	
	GameObject holder;
	List<ParticleEmitter>[] pools;
	int[] next;
	
	public ParticlePoolSystem()
	{
		int count = System.Enum.GetValues(typeof(ParticleType)).Length;
		pools = new List<ParticleEmitter>[count];
		next = new int[count];
		for(int i = 0; i < count; i++)
		{
			pools[i] = new List<ParticleEmitter>();
		}
	}
	
	public void RequestParticle(ParticleType type, Vector3 position, Vector3 eulerAngles)
	{
		if(holder == null)
		{
			holder = new GameObject("Particles");
		}
		
		List<ParticleEmitter> pool = pools[(int)type];
		ParticleEmitter emitter;
		if(pool.Count < POOL_SIZE)
		{
			GameObject obj = new GameObject(type.ToString());
			obj.transform.parent = holder.transform;
			emitter = obj.AddComponent<ParticleEmitter>();
			emitter.emit = false;
			pool.Add(emitter);
		}
		else
		{
			emitter = pool[next[(int)type]];
			next[(int)type] = (next[(int)type] + 1) % POOL_SIZE;
		}
		
		emitter.transform.position = position;
		emitter.transform.eulerAngles = eulerAngles;
		emitter.enabled = true;
		emitter.ClearParticles();
		emitter.Emit();
	}
}
