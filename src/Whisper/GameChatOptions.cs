namespace Whisper
{
	public struct GameChatOptions
	{
		/// <summary>
		/// Null for the engine's defaults.
		/// </summary>
		public TranscribeOptions transcribe;
		public GameChatParams gameChat;
	}
}
