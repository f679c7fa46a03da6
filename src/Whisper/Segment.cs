/*
 * Immutable transcription segment holding text, timing, decoder statistics and optional word
 * timings. One constructor converts native SegmentMetadata and decodes its timestamp blob into
 * DeserialisedTimestamps. The other two derive a segment from an existing one. They keep its
 * temperature, no-speech probability and window index, and replace the text, time span, token
 * count and log-probability.
 */
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Whisper
{
	[StructLayout(LayoutKind.Auto)]
	public readonly struct Segment
	{
		public readonly string text;
		public readonly int tokensCount;

		public readonly TimeSpan start, end;

		public readonly float temperature, avgLogprob;
		public readonly float compressionRatio, noSpeechProb;

		internal readonly ushort startTimeToken, endTimeToken;
		public readonly int windowIndex;

		public readonly iWordTimestamps wordTimestamps;

		public TimeSpan duration
			=> end - start;

		internal Segment(in SegmentMetadata seg)
		{
			// Every field of the readonly struct must be assigned, so fields with no source in the
			// metadata get zero or null.
			startTimeToken = 0;
			endTimeToken = 0;
			wordTimestamps = null;

			text = seg.text;
			tokensCount = seg.tokensCount;
			start = seg.start; end = seg.end;
			temperature = seg.temperature;
			avgLogprob = seg.avgLogprob;
			compressionRatio = seg.compressionRatio;
			noSpeechProb = seg.noSpeechProb;
			windowIndex = seg.windowIndex;

			var timestamps = seg.timestampsBlob();
			// An empty blob leaves wordTimestamps null, meaning the segment has no word timings.
			if (!timestamps.IsEmpty)
			{
				this.wordTimestamps = new DeserialisedTimestamps(timestamps);
			}
		}

		internal Segment(in Segment source, string text, TimeSpan start, TimeSpan end, ushort[] tokens, float avgLogprob, iWordTimestamps wordTimestamps)
		{
			// Derived segments reset the compression ratio to zero instead of copying it.
			compressionRatio = 0;

			this.text = text;
			this.tokensCount = tokens.Length;
			this.start = start; this.end = end;
			this.temperature = source.temperature;
			this.avgLogprob = avgLogprob;
			this.noSpeechProb = source.noSpeechProb;
			this.wordTimestamps = wordTimestamps;
			this.startTimeToken = source.startTimeToken;
			this.endTimeToken = source.endTimeToken;
			this.windowIndex = source.windowIndex;
		}

		/// <summary>
		/// Unlike the token-array overload, this one zeroes the start and end time tokens instead
		/// of copying them from source.
		/// </summary>
		internal Segment(in Segment source, string text, TimeSpan start, TimeSpan end, int tokensCount, float avgLogprob, iWordTimestamps wordTimestamps)
		{
			compressionRatio = 0;
			startTimeToken = 0;
			endTimeToken = 0;

			this.text = text;
			this.tokensCount = tokensCount;
			this.start = start; this.end = end;
			this.temperature = source.temperature;
			this.avgLogprob = avgLogprob;
			this.noSpeechProb = source.noSpeechProb;
			this.wordTimestamps = wordTimestamps;
			this.windowIndex = source.windowIndex;
		}
	}
}
