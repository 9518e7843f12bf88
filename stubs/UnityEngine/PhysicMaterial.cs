// Stands in for UnityEngine.PhysicMaterial: friction and bounciness of a collider (the stand-in physics uses bounciness).
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { name = ""; }

		/// <summary>The collider this material is the own copy of (see Collider.material).</summary>
		internal Collider owner;

		public float dynamicFriction { get; set; } = 0.6f;
		public float bounciness { get; set; }
	}
}
