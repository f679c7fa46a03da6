namespace Whisper
{
	/// <summary>
	/// The work a transcription does.
	/// </summary>
	public enum eTask : byte
	{
		Transcribe = 0,
		Translate,
	}
}
