// Stand-in for Unity's ParticleSystem (engine, not rebuilt): plain, no particles are simulated; it keeps its play and emission state (withChildren reaches the systems below it).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float time;
		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }

		ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

		public void Play(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) p.isPlaying = true; }
		public void Stop(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) p.isPlaying = false; }
		public void Clear(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) p.time = 0f; }
		public bool IsAlive(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) if (p.isPlaying) return true; return false; }
	}
}
