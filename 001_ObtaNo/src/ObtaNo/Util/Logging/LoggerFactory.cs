namespace ObtaNo.Util.Logging
{
	/// <summary>
	/// Hands out named loggers. Each one passes its lines to the logger set last, so loggers kept in
	/// static fields follow a later SetLogger.
	/// </summary>
	public static class LoggerFactory
	{
		private static ILogger logger = new InGameLogger();

		public static ILogger GetLogger(string name)
		{
			return new NamedLogger(name);
		}

		public static void SetLogger(ILogger logger)
		{
			LoggerFactory.logger = logger;
		}

		private class NamedLogger : ILogger
		{
			private string name;

			public NamedLogger(string name)
			{
				this.name = name;
			}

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

			public void Print(string prefix, string message, object[] paramsList)
			{
				logger.Print(prefix + " " + name, message, paramsList);
			}
		}
	}
}
