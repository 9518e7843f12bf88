// Stands in for UnityEngine.LineRenderer: keeps its points (nothing is drawn).
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];

		public void SetVertexCount(int count) { System.Array.Resize(ref m_Positions, Mathf.Max(0, count)); }
		public void SetPosition(int index, Vector3 position)
		{
			if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
		}
		/// <summary>Nothing is drawn, so the width is not kept.</summary>
		public void SetWidth(float start, float end) { }
	}
}
