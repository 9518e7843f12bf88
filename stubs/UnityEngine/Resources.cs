// Stands in for UnityEngine.Resources and TextAsset: text assets are read from the folder Resources/
// beside the running assembly (a file of any extension under the asked path); nothing else is an asset here.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		/// <summary>The text asset at path (no extension), or null when there is none.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return null;
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string folder = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(folder))
				return null;
			foreach (string file in Directory.GetFiles(folder))
				if (Path.GetFileNameWithoutExtension(file) == name)
					return new TextAsset(File.ReadAllBytes(file)) { name = name };
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true, progress = 1f };
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this(new byte[0])
		{
		}

		internal TextAsset(byte[] data)
		{
			this.data = data;
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
	}
}
