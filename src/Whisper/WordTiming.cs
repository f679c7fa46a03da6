using System;
using System.Runtime.InteropServices;

namespace Whisper
{
	using Transcribe;

	/// <summary>
	/// Represents single 'token' (usually, word) as seen by the model.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public readonly struct WordTiming
	{
		/// <summary>
		/// The owning segment turns relative centiseconds into absolute times and slices out the
		/// word text.
		/// </summary>
		private readonly iSegmentWords segment;
		public readonly WordMetadataPacked metadata;
		private readonly int index;

		public bool isGood => metadata.isGood;

		/// <summary>
		/// Word's position in the output stream, clamped to segment's bounds.
		/// </summary>
		public TimeSpan start
			=> segment.time(metadata.startText);
		/// <summary>
		/// Word's end position, clamped to segment's bounds.
		/// </summary>
		public TimeSpan end
			=> segment.time(metadata.endText); 
		// Technically should be rounded-up (word's end is exclusive)
		// but whisper.cpp doesn't do that.

		public float probability
			=> metadata.probabilityText;

		public string text
			=> segment.text(index);

		public ReadOnlySpan<byte> utf8Span()
			=> segment.utf8Span(index);

		public ReadOnlyMemory<byte> utf8Memory()
			=> segment.utf8Memory(index);

		/// <summary>
		/// Index locates the word's text in the segment; metadata holds its timing and probability.
		/// </summary>
		internal WordTiming(iSegmentWords segment, int index, in WordMetadataPacked metadata)
		{
			this.segment = segment;
			this.index = index;
			this.metadata = metadata;
		}

		/// <summary>
		/// Duration is in centiseconds, so 150 gives 1.5 seconds.
		/// </summary>
		internal float durationSeconds()
			=> metadata.durationText * 0.01f;

		internal ushort startFrames => metadata.startText;
		/// <summary>
		/// Throws OverflowException when start plus duration exceeds 65535.
		/// </summary>
		internal ushort endFrames => checked((ushort)metadata.endText);

		/// <summary>
		/// Absolute position in centiseconds, offset by the segment's seek.
		/// </summary>
		internal int startGlobal
			=> segment.framesTime(metadata.startText);
		internal int endGlobal
			=> segment.framesTime(metadata.endText);

		internal bool isFirstWord => index == 0;
		internal bool isLastWord => segment.isLastWord(index);
	}
}
