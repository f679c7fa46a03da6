namespace Whisper
{
	/// <summary>
	/// Quality of a word's timing.
	/// </summary>
	public enum WordStatus : byte
	{
		Good = 0,
	}
}
