// Stands in for UnityEngine.PhysicMaterial: friction and bounciness of a collider (the stand-in physics uses bounciness).
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { name = ""; }

		public float dynamicFriction { get; set; } = 0.6f;
		public float bounciness { get; set; }
	}
}
