namespace Whisper
{
	public struct InputFileOptions
	{
		/// <summary>
		/// The audio track to read, as <see cref="iAudioTrack.stream"/>.
		/// </summary>
		public int stream;
	}
}
