/*
 * Packs a task and a language into one ulong, with the task above bit 32 and the ASCII language
 * code in the low 32 bits, so equality compares a single value.
 */
namespace Whisper
{
	public readonly struct TranscribeTask
	{
		private readonly ulong packed;

		public eTask task => (eTask)checked((byte)(packed >> 32));
		public string language => WhisperUtils.languageId(unchecked((uint)packed));

		public TranscribeTask(eTask task, string language = null)
		{
			ulong lo = WhisperUtils.languageId(language);
			ulong hi = (ulong)task << 32;
			packed = lo | hi;
		}

		public bool equals(TranscribeTask that)
			=> this.packed == that.packed;

		public static TranscribeTask defaults()
			=> default;
	}
}
