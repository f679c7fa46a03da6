namespace Whisper
{
	/// <summary>
	/// How a model's tensors are stored.
	/// </summary>
	public enum eTensorCompression : byte
	{
		FP16 = 0,
		Q8,
	}
}
