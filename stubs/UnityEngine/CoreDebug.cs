// Stand-in for Unity's Debug: log lines go to the console and to the OnLog event (tests listen there); drawing does nothing.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// <summary>Every log line with its type, for the start program and tests.</summary>
		public static event Action<LogType, string> OnLog;
		/// <summary>Whether log lines are also written to the console.</summary>
		public static bool ToConsole = true;

		public static bool isDebugBuild { get { return true; } }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			if (ToConsole)
			{
				string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[warning] " : "[" + type.ToString().ToLowerInvariant() + "] ";
				Console.WriteLine(prefix + text);
			}
			OnLog?.Invoke(type, text);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
	}
}
