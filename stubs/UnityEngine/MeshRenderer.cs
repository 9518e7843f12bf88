// Stands in for UnityEngine.MeshRenderer: a renderer of the MeshFilter's mesh (a data holder, see Renderer).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
