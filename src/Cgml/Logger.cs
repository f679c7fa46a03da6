/*
 * Routes error and warning messages to the System.Diagnostics trace listeners.
 */
using System.Diagnostics;

namespace Cgml
{
	public static class Logger
	{
		public static void Error(string message)
		{
			Trace.TraceError(message);
		}

		public static void Warning(string message)
		{
			Trace.TraceWarning(message);
		}
	}
}
