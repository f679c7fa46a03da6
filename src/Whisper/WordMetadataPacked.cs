/*
 * Fixed-layout per-word record read from the timestamp blob: times in centiseconds, probabilities
 * scaled to 0–65535 in ushorts, a status and small byte counters.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Whisper
{
	public readonly struct WordMetadataPacked
	{
		public readonly ushort startText, durationText; // Centiseconds units
		public readonly ushort startTokens, durationTokens; // Centiseconds units
		private readonly ushort m_probText, m_probTokens;

		public readonly WordStatus status;
		public readonly byte voiceText;
		public readonly byte voiceTokens;
		public readonly byte countTokens;

		internal int endText => checked(startText + durationText);
		/// <summary>
		/// 65535 maps to 1.0, and 32768 to about 0.5.
		/// </summary>
		public float probabilityText => m_probText / 65535f;
		public float probabilityTokens => m_probTokens / 65535f;

		public bool isGood => status == WordStatus.Good;

		internal readonly static int sizeInBytes = Marshal.SizeOf<WordMetadataPacked>();

		private static int clamp(int i, int max)
		{
			i = Math.Max(i, 0);
			i = Math.Min(i, max);
			return i;
		}
		private static ushort pack16(int i)
		{
			i = clamp(i, ushort.MaxValue);
			return checked((ushort)i);
		}
		private static byte packTokensCount(int i)
		{
			i = clamp(i, byte.MaxValue);
			return checked((byte)i);
		}

		private static ushort saturateProb(float f)
		{
			// Adding 0.5 before truncating rounds to nearest, and the result is clamped to the
			// ushort range: 0.5 becomes 32768, and values above 1 saturate at 65535.
			f = (f * 65535f) + 0.5f;
			return pack16((int)f);
		}

		public override string ToString()
		{
			string tokens = MiscUtils.pluralString(countTokens, "token");
			// Converts centiseconds to milliseconds, so a durationText of 37 shows as 370ms.
			int dur = durationText * 10;
			return $"{tokens}: {dur}ms from {startText / 100.0}s, prob {probabilityText}";
		}
	}
}
