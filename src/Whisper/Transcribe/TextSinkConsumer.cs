using System;
using Whisper.ViewModels;

namespace Whisper.Transcribe
{
	/// <summary>
	/// Turns each batch of native segments into <see cref="Segment"/> values for the destination.
	/// </summary>
	public sealed class TextSinkConsumer : iSegmentsSink
	{
		private readonly iTextDestination destination;

		public TextSinkConsumer(iTextDestination destination)
		{
			this.destination = destination;
		}

		unsafe void iSegmentsSink.newSegments(IntPtr segments, int count)
		{
			var records = new ReadOnlySpan<SegmentMetadata>((void*)segments, count);
			var result = new Segment[count];
			for (int i = 0; i < count; i++)
				result[i] = new Segment(in records[i]);
			destination.addSegments(result);
		}
	}
}
