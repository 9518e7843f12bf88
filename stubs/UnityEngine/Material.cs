// Stands in for UnityEngine.Material: a material asset that keeps its shader, colours, floats,
// vectors, textures and texture offsets and scales by property name and reads them back (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		/// <summary>The renderer this material is the own copy of (see Renderer.material).</summary>
		internal Renderer owner;

		/// <summary>A blank material (for the engine's placeholders).</summary>
		internal Material() { name = ""; }
		/// <summary>A copy of source: its name, shader and every value set on it.</summary>
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach (KeyValuePair<string, Color> p in source.colors) colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in source.floats) floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source.textures) textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.offsets) offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.scales) scales[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector4> p in source.vectors) vectors[p.Key] = p.Value;
			renderQueue = source.renderQueue;
		}
		public Material(Shader shader) { name = ""; this.shader = shader; }

		public Shader shader { get; set; }
		/// <summary>The order it would be drawn in (2000, opaque geometry, until set).</summary>
		public int renderQueue { get; set; } = 2000;

		/// <summary>The "_Color" value; white until set, as a default shader's.</summary>
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		/// <summary>The colour set under that name; white for an unset "_Color", clear (0, 0, 0, 0) for others.</summary>
		public Color GetColor(string propertyName)
		{
			Color c;
			if (colors.TryGetValue(propertyName, out c)) return c;
			return propertyName == "_Color" ? Color.white : Color.clear;
		}
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName)
		{
			float f;
			return floats.TryGetValue(propertyName, out f) ? f : 0f;
		}
		public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}
		public void SetVector(string propertyName, Vector4 value) { vectors[propertyName] = value; }
		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			return vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero;
		}
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}
	}
}
