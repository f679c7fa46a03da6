namespace Whisper
{
	/// <summary>
	/// Bits of the decoding option fields, in the order OptionsWrite writes them.
	/// </summary>
	internal enum eDecodingOptionsField : uint
	{
		SampleLen = 1,
		BestOf = 2,
		BeamSize = 4,
		Patience = 8,
		LengthPenalty = 0x10,
		Prompt = 0x20,
		Prefix = 0x40,
		SuppressNonSpeechTokens = 0x80,
		SuppressCustom = 0x100,
		SuppressBlank = 0x200,
		WithoutTimestamps = 0x400,
		MaxInitialTimestamp = 0x800,
		UnicodeFilter = 0x1000,
	}
}
