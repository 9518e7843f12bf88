// Stands in for UnityEngine.Debug: log lines go to the console (EngineHost.output); drawing does nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			EngineHost.Show(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			EngineHost.Show("Warning: " + message);
		}

		public static void LogError(object message)
		{
			EngineHost.Show("Error: " + message);
		}

		/// <summary>The exception and its stack trace, without the reflection frames that called the script.</summary>
		public static void LogException(Exception exception)
		{
			List<string> lines = new List<string>();
			foreach (string line in exception.ToString().Split('\n'))
				if (!line.Contains(" System.Reflection."))
					lines.Add(line.TrimEnd('\r'));
			EngineHost.Show(string.Join("\n", lines));
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
		{
		}
	}
}
