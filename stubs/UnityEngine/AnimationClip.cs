// Stands in for UnityEngine.AnimationClip: a clip asset known by its name, length and wrap mode (no curves).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>A blank clip: 1 second long.</summary>
		public AnimationClip() { name = ""; length = 1f; }

		public float length { get; internal set; }
		public WrapMode wrapMode { get; set; }
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
}
