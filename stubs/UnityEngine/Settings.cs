// Stands in for UnityEngine.QualitySettings and RenderSettings: values kept for the scripts to read back.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static float shadowDistance { get; set; } = 70f;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}
}
