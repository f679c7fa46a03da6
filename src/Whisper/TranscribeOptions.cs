/*
 * A plain bag of settings that callers fill in before a transcription. It has no behaviour, and
 * temperatures is the only field whose starting value isn't the type default.
 */
using System;
using System.Collections.Generic;

namespace Whisper
{
	/// <summary>
	/// Transcription options; only the fields that are set reach native code.
	/// </summary>
	public sealed class TranscribeOptions
	{
		/// <summary>
		/// Starts as an empty list, not null.
		/// </summary>
		public IReadOnlyList<float> temperatures = Array.Empty<float>();
		public float? compressionRatioThreshold;
		public float? logprobThreshold;
		public float? noSpeechThreshold;
		public bool conditionOnPreviousText;
		public string initialPrompt;
		public bool carryInitialPrompt;
		public bool wordTimestamps;
		public string prependPunctuations;
		public string appendPunctuations;
		public float? hallucinationSilenceThreshold;
		/// <summary>
		/// Unlike temperatures, this starts as null.
		/// </summary>
		public IReadOnlyList<float> clipTimestamps;
		public int debugLoggingFlags;
		public DecodingOptions decodingOptions;
	}
}
