using ComLight;
using System;

namespace Whisper
{
	/// <summary>
	/// Called by the engine with each batch of segments: count <see cref="SegmentMetadata"/>
	/// records, valid during the call.
	/// </summary>
	[ComInterface("f041afa2-9597-4621-9f9e-f58c97ef6d16", Exports.callback)]
	public interface iSegmentsSink
	{
		void newSegments(IntPtr segments, int count);
	}
}
