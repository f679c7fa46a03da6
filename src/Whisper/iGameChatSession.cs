using ComLight;
using System;

namespace Whisper
{
	/// <summary>
	/// A running game chat session; dispose it to stop.
	/// </summary>
	[ComInterface("36c9fdaa-48c1-4413-88ef-6bacc7f58c0d", Exports.impl)]
	public interface iGameChatSession : IDisposable
	{
	}
}
