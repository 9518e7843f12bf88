// Stands in for UnityEngine.Shader: a shader asset known by name only (nothing is drawn).
namespace UnityEngine
{
	public class Shader : Object
	{
		internal Shader() { name = ""; }

		/// <summary>A blank shader of that name (every shader is "found": none is compiled here).</summary>
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}

		/// <summary>A value every shader would read; nothing is drawn, so it is not kept.</summary>
		public static void SetGlobalFloat(string propertyName, float value) { }
	}
}
