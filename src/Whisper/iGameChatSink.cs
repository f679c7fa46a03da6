using ComLight;

namespace Whisper
{
	/// <summary>
	/// Held by a game chat session until it ends.
	/// </summary>
	[ComInterface("bcb9e077-248c-44db-9162-cca5fe48a7d8", Exports.callback)]
	public interface iGameChatSink
	{
	}
}
