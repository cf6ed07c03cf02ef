/*
 * Turns particle emission on or off after set delays. Each Data entry counts up its own timer and
 * fires once when the timer reaches its time. When it fires, it sets every legacy emitter's emit
 * flag and plays or stops every ParticleSystem.
 */
using UnityEngine;

public class TimedParticleEmitters : MonoBehaviour 
{
	[System.Serializable]
	public class Data
	{
		public bool emit;
		public float time;
		
		internal float timer;
		internal bool triggered = false;
	}

	public ParticleEmitter[] emitters;
	public ParticleSystem[] systems;
	
	public Data[] data;

	public bool getEmittersFromChildren = true;
	
	void Awake()
	{
		if(getEmittersFromChildren)
		{
			emitters = GetComponentsInChildren<ParticleEmitter>(true);
			systems = GetComponentsInChildren<ParticleSystem>(true);
		}
		
		// Calling Update once here fires any entry whose time is zero or less as soon as the
		// object wakes.
		Update();
	}
	
	void Update()
	{
		foreach(Data entry in data)
		{
			if(!entry.triggered)
			{
				entry.timer += Time.deltaTime;
				
				if(entry.timer >= entry.time)
				{
					entry.triggered = true;

					foreach(ParticleEmitter emitter in emitters)
					{
						if(emitter)
						{
							emitter.emit = entry.emit;
						}
					}
					foreach(ParticleSystem system in systems)
					{
						if(system)
						{
							if(entry.emit)
								system.Play();
							else
								system.Stop();
						}
					}
				}
			}
		}
	}
}
