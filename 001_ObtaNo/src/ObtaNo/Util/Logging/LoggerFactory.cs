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

		// Prints through the logger set last, with its name after the level.
		private class NamedLogger : InGameLogger
		{
			private string name;

			public NamedLogger(string name)
			{
				this.name = name;
			}

			public override void Print(string prefix, string message, object[] paramsList)
			{
				logger.Print(prefix + " " + name, message, paramsList);
			}
		}
	}
}
