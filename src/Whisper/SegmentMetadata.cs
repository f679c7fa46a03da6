/*
 * Native layout of one segment's results: text as a UTF-16 pointer, start and end in TimeSpan
 * ticks, decoder statistics, and a pointer plus byte length for an optional word-timestamp blob.
 */
using System;
using System.Runtime.InteropServices;

namespace Whisper
{
	public readonly struct SegmentMetadata
	{
		private readonly IntPtr m_text;
		private readonly long m_start, m_end;
		public readonly float temperature, avgLogprob, compressionRatio, noSpeechProb;
		public readonly int tokensCount, windowIndex;

		private readonly int timestampLength;
		private readonly IntPtr timestampPointer;

		public string text
			=> Marshal.PtrToStringUni(m_text);

		public TimeSpan start
			=> TimeSpan.FromTicks(m_start);

		public TimeSpan end
			=> TimeSpan.FromTicks(m_end);

		internal unsafe ReadOnlySpan<byte> timestampsBlob()
		{
			// A non-positive length or a null pointer yields an empty span.
			if (timestampLength <= 0 || timestampPointer == IntPtr.Zero)
				return default;
			else
				return new ReadOnlySpan<byte>(checked((byte*)timestampPointer), timestampLength);
		}
	}
}
