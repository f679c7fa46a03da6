namespace Whisper
{
	/// <summary>
	/// Decoding options; only the fields that are set reach native code.
	/// </summary>
	public sealed class DecodingOptions
	{
		public int? sampleLen;
		public int? bestOf;
		public int? beamSize;
		public float? patience;
		public float? lengthPenalty;
		public string prompt;
		public string prefix;
		public bool suppressNonSpeechTokens;
		public string suppressCustom;
		public bool suppressBlank;
		public bool withoutTimestamps;
		public float? maxInitialTimestamp;
		public bool unicodeFilter;
	}
}
