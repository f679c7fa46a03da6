/// <summary>
/// Bit conversions missing from .NET Framework.
/// </summary>
internal static class BitConverter
{
	public static unsafe int SingleToInt32Bits(float value)
	{
		// The same 32 bits read as an int: 1.0f gives 0x3F800000.
		return *(int*)&value;
	}
}
