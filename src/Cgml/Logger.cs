namespace Cgml
{
	public static class Logger
	{
		public static void Error(string message)
		{
		}

		public static void Warning(string message)
		{
		}
	}
}
