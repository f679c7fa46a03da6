namespace Whisper
{
	public static class MiscUtils
	{
		/// <summary>
		/// 1 gives "1 token", 3 gives "3 tokens".
		/// </summary>
		public static string pluralString(int count, string singular)
			=> count == 1 ? $"1 {singular}" : $"{count} {singular}s";
	}
}
