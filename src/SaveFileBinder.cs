using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Lets only the listed types be read back from a save file, as the achievements do; any other type
/// name in the file throws. Framework types are named in the file by the assembly they were
/// forwarded from (mscorlib), so a name is resolved before it is looked up.
/// </summary>
public sealed class SaveFileBinder : SerializationBinder {
	readonly Dictionary<string, System.Type> allowedTypes = new Dictionary<string, System.Type>();
	readonly string data;

	public SaveFileBinder(string data, params System.Type[] types) {
		this.data = data;
		foreach (System.Type type in types) {
			allowedTypes[type.FullName] = type;
		}
	}

	public override System.Type BindToType(string assemblyName, string typeName) {
		System.Type type;
		System.Type named = typeName != null ? System.Type.GetType(typeName + ", " + assemblyName) : null;
		if (named != null && allowedTypes.TryGetValue(named.FullName, out type)) {
			return type;
		}
		throw new SerializationException("Unexpected type in " + data);
	}
}
