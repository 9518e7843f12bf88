// Stands in for UnityEngine.TextMesh (3D text): keeps its text and look; what it shows goes to the
// console (the screen), one line each time its text changes while its object is active, and when its
// object becomes active.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		string m_Text = "";

		public Color color { get; set; } = Color.white;
		public float characterSize { get; set; } = 1f;
		public int fontSize { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }

		public string text
		{
			get { return m_Text; }
			set
			{
				string old = m_Text;
				m_Text = value ?? "";
				if (m_Text != old && gameObject.activeInHierarchy) Show();
			}
		}

		void Show()
		{
			string line = m_Text.Replace("\r", "").Replace("\n", " ").Trim();
			if (line.Length > 0) EngineHost.Show(line);
		}

		internal override void OnHostActivated() { Show(); }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
}
