using System;

namespace Whisper
{
	internal sealed partial record DeserialisedTimestamps
	{
		private WordTiming makeItem(int index)
			=> new WordTiming(this, index, metadata.Span[index]);

		/// <summary>
		/// Word i's UTF-8 text runs from textIndex[i] to textIndex[i + 1].
		/// </summary>
		private ReadOnlyMemory<byte> wordText(int index)
		{
			ReadOnlySpan<int> offsets = textIndex.Span;
			int start = offsets[index];
			return textInner.Slice(start, offsets[index + 1] - start);
		}
	}
}
