// Stand-in for the game engine (UnityEngine): Debug, writing through EngineLoop.Sink and Application.logMessageReceived.
using System;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public static class Debug
	{
		[ThreadStatic]
		static bool t_InHandler;

		public static void Log(object message) { Write(LogType.Log, Text(message), string.Empty); }

		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, Format(format, args), string.Empty); }

		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), string.Empty); }

		public static void LogError(object message) { Write(LogType.Error, Text(message), string.Empty); }

		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, Format(format, args), string.Empty); }

		public static void LogException(Exception exception)
		{
			if (exception == null)
				return;
			StringBuilder trace = new StringBuilder();
			for (Exception e = exception; e != null; e = e.InnerException)
			{
				if (e != exception)
					trace.Append("Rethrow as ").Append(e.GetType().Name).Append(": ").Append(e.Message).Append('\n');
				if (e.StackTrace != null)
					trace.Append(e.StackTrace).Append('\n');
			}
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, trace.ToString());
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		static string Format(string format, object[] args)
		{
			try
			{
				return string.Format(CultureInfo.InvariantCulture, format ?? string.Empty, args ?? new object[0]);
			}
			catch (FormatException)
			{
				// A bad format string is logged as written here; Unity's LogFormat lets the
				// FormatException reach the caller.
				return format;
			}
		}

		internal static void Write(LogType type, string condition, string stackTrace)
		{
			string line = condition;
			if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace))
				line += " | " + Compact(stackTrace);
			try
			{
				EngineLoop.Sink?.Invoke(line, type);
			}
			catch
			{
				// a failing sink must not break the caller
			}
			if (t_InHandler || Environment.CurrentManagedThreadId != EngineLoop.s_MainThreadId)
				return;
			t_InHandler = true;
			try
			{
				Application.RaiseLog(condition, stackTrace, type);
			}
			finally
			{
				t_InHandler = false;
			}
		}

		static string Compact(string stackTrace)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string raw in stackTrace.Split('\n'))
			{
				string l = raw.Trim();
				if (l.Length == 0 || l.StartsWith("at System.Reflection", StringComparison.Ordinal)
					|| l.StartsWith("at System.RuntimeMethodHandle", StringComparison.Ordinal)
					|| l.StartsWith("at UnityEngine.EngineLoop.Call", StringComparison.Ordinal))
					continue;
				if (sb.Length > 0)
					sb.Append(" | ");
				sb.Append(l);
			}
			return sb.ToString();
		}
	}
}
