namespace ObtaNo.Util.Logging
{
	/// <summary>
	/// Writes the library's log lines to the game's log (UnityEngine.Debug).
	/// </summary>
	public class InGameLogger : ILogger
	{
		public void Info() { Info(""); }
		public void Info(string message) { Info(message, null); }
		public void Info(string message, params object[] paramsList) { Print("INFO", message, paramsList); }

		public void Debug() { Debug(""); }
		public void Debug(string message) { Debug(message, null); }
		public void Debug(string message, params object[] paramsList) { Print("DEBUG", message, paramsList); }

		public void Warn() { Warn(""); }
		public void Warn(string message) { Warn(message, null); }
		public void Warn(string message, params object[] paramsList) { Print("WARN", message, paramsList); }

		public void Error() { Error(""); }
		public void Error(string message) { Error(message, null); }
		public void Error(string message, params object[] paramsList) { Print("ERROR", message, paramsList); }

		/// <summary>
		/// Formats the message with its parameters when there are any, e.g. ("DEBUG", "{0}ms", 5)
		/// gives "DEBUG: 5ms".
		/// </summary>
		public virtual void Print(string prefix, string message, object[] paramsList)
		{
			if (paramsList != null && paramsList.Length > 0)
				message = string.Format(message, paramsList);
			UnityEngine.Debug.Log(prefix + ": " + message);
		}
	}
}
