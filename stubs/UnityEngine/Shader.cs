// Stands in for UnityEngine.Shader: a shader asset known by name only, and the global shader values (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();

		internal Shader() { name = ""; }

		/// <summary>Keeps a value that every shader would read.</summary>
		public static void SetGlobalFloat(string propertyName, float value) { globalFloats[propertyName] = value; }

		/// <summary>A blank shader of that name (every shader is "found": none is compiled here).</summary>
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}
}
