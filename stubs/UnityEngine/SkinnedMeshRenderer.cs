// Stands in for UnityEngine.SkinnedMeshRenderer: keeps its mesh, bones and blend shape weights (nothing is skinned).
using System.Collections.Generic;

namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();

		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public bool updateWhenOffscreen { get; set; }

		public float GetBlendShapeWeight(int index)
		{
			float w;
			return weights.TryGetValue(index, out w) ? w : 0f;
		}
		public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
	}
}
