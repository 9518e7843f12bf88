// Stands in for UnityEngine.ParticleEmitter (the legacy particle emitter): keeps whether it emits (nothing is drawn).
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
	}
}
