namespace Whisper
{
	/// <summary>
	/// Size of a model.
	/// </summary>
	public enum eModelSize : byte
	{
		Tiny,
		Base,
		Small,
		Medium,
		Large,
	}
}
