using System;

namespace Whisper.Transcribe
{
	/// <summary>
	/// The segment behind a <see cref="WordTiming"/>: times are in centiseconds relative to the
	/// segment, words are found by index.
	/// </summary>
	internal interface iSegmentWords
	{
		TimeSpan time(int rel);
		int framesTime(int rel);
		string text(int index);
		ReadOnlySpan<byte> utf8Span(int index);
		ReadOnlyMemory<byte> utf8Memory(int index);
		bool isLastWord(int index);
	}
}
