using System.Collections.Generic;

namespace Whisper
{
	/// <summary>
	/// Timings of a segment's words.
	/// </summary>
	public interface iWordTimestamps : IReadOnlyList<WordTiming>
	{
	}
}
