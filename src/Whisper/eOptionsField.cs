namespace Whisper
{
	/// <summary>
	/// Bits of the option fields that OptionsWrite writes, in the order it writes them.
	/// </summary>
	internal enum eOptionsField : uint
	{
		CompressionRatioThreshold = 2,
		LogprobThreshold = 4,
		NoSpeechThreshold = 8,
		ConditionOnPreviousText = 0x10,
		InitialPrompt = 0x20,
		CarryInitialPrompt = 0x40,
		WordTimestamps = 0x80,
		PrependPunctuations = 0x100,
		AppendPunctuations = 0x200,
		HallucinationSilenceThreshold = 0x400,
		DebugFlags = 0x1000,
		DecodingOptions = 0x2000,
	}
}
