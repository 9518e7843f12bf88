// Stands in for UnityEngine.AnimatorStateInfo: what an Animator tells of a layer's state (name, time, length).
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		/// <summary>The length of a state's blank clip, in seconds.</summary>
		internal const float BlankLength = 1f;

		readonly string m_Name;
		readonly string m_FullPath;
		readonly float m_Time;
		readonly float m_Speed;

		internal AnimatorStateInfo(string stateName, string layerName, float time, float speed)
		{
			m_Name = stateName;
			m_FullPath = stateName.Contains(".") ? stateName : layerName + "." + stateName;
			m_Time = time;
			m_Speed = speed;
		}

		/// <summary>True when name is the state's name, with or without its layer ("Base Layer.Run").</summary>
		public bool IsName(string name)
		{
			if (string.IsNullOrEmpty(m_Name)) return false;
			return name == m_Name || name == m_FullPath || m_FullPath.EndsWith("." + name);
		}
		/// <summary>The blank states carry no tags.</summary>
		public bool IsTag(string tag) { return false; }

		public int fullPathHash { get { return string.IsNullOrEmpty(m_Name) ? 0 : Animator.StringToHash(m_FullPath); } }
		public int nameHash { get { return fullPathHash; } }
		public int shortNameHash { get { return string.IsNullOrEmpty(m_Name) ? 0 : Animator.StringToHash(m_Name); } }
		public float normalizedTime { get { return m_Time / BlankLength; } }
		public float length { get { return string.IsNullOrEmpty(m_Name) ? 0f : BlankLength; } }
		public float speed { get { return m_Speed; } }
	}
}
