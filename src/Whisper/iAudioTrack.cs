namespace Whisper
{
	/// <summary>
	/// An audio track of a file.
	/// </summary>
	public interface iAudioTrack
	{
		string name { get; }
		string language { get; }
		string codec { get; }
		int sampleRate { get; }
		int stream { get; }
		byte channels { get; }
	}
}
