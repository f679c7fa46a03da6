/*
 * Parses a serialised word-timing blob once into managed arrays, then builds each WordTiming
 * lazily when indexed or enumerated. The blob starts with a 16-byte header of four ints, followed
 * by UTF-8 text bytes, an int index table and packed per-word metadata. Relative times are offset
 * by seek.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Whisper
{
	using Transcribe;

	/// <summary>
	/// Keeps word timings in a serialised form. Deserializes on demand.
	/// </summary>
	internal sealed partial record DeserialisedTimestamps : iWordTimestamps, IReadOnlyList<WordTiming>, iSegmentWords
	{
		private readonly int seek;
		private readonly int length;

		private readonly ReadOnlyMemory<byte> textInner;
		private readonly ReadOnlyMemory<int> textIndex;
		private readonly ReadOnlyMemory<WordMetadataPacked> metadata;

		public DeserialisedTimestamps(ReadOnlySpan<byte> span)
		{
			// Only the first three header ints are used, and they are read in the machine's native
			// byte order.
			var nums = MemoryMarshal.Cast<byte, int>(span.Slice(0, 16));
			span = span.Slice(16);

			seek = nums[0];
			int textLen = nums[1];
			int indexLen = nums[2];
			// Word count is the number of index entries minus one: a 12-byte table gives 3 entries
			// and length 2.
			length = checked(indexLen / 4 - 1);

			// Each section is copied into its own array, so the object does not depend on the
			// source span after construction.
			textInner = span.Slice(0, textLen).ToArray();
			span = span.Slice(textLen);

			textIndex = MemoryMarshal.Cast<byte, int>(span.Slice(0, indexLen)).ToArray();
			span = span.Slice(indexLen);

			// Everything after the index table is treated as metadata records.
			metadata = MemoryMarshal.Cast<byte, WordMetadataPacked>(span).ToArray();
		}


		WordTiming IReadOnlyList<WordTiming>.this[int index]
			=> makeItem(index);

		int IReadOnlyCollection<WordTiming>.Count
			=> length;

		private IEnumerator<WordTiming> enumerate()
		{
			for (int i = 0; i < length; ++i)
			{
				yield return makeItem(i);
			}
		}

		IEnumerator<WordTiming> IEnumerable<WordTiming>.GetEnumerator()
			=> enumerate();
		IEnumerator IEnumerable.GetEnumerator()
			=> enumerate();

		TimeSpan iSegmentWords.time(int rel)
		{
			int abs = checked(seek + rel);
			// Times are in 10 ms units: a seek of 300 plus rel 25 gives 325, which is 3.25 s.
			return TimeSpan.FromMilliseconds(abs * 10);
		}

		int iSegmentWords.framesTime(int rel)
			=> checked(seek + rel);

		string iSegmentWords.text(int index)
			=> Encoding.UTF8.GetString(wordText(index).Span);

		ReadOnlySpan<byte> iSegmentWords.utf8Span(int index)
			=> wordText(index).Span;

		ReadOnlyMemory<byte> iSegmentWords.utf8Memory(int index)
			=> wordText(index);

		bool iSegmentWords.isLastWord(int index)
			=> index == length - 1;
	}
}
