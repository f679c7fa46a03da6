/// <summary>
/// Hash combining, missing from .NET Framework.
/// </summary>
internal static class HashCode
{
	public static int Combine<T1, T2>(T1 value1, T2 value2)
	{
		unchecked
		{
			// Example: two nulls give 17 * 31 * 31 = 16337; unchecked lets overflow wrap.
			int hash = 17;
			hash = hash * 31 + (value1 == null ? 0 : value1.GetHashCode());
			hash = hash * 31 + (value2 == null ? 0 : value2.GetHashCode());
			return hash;
		}
	}
}
