using System;

/// <summary>
/// Single-precision math, missing from .NET Framework.
/// </summary>
internal static class MathF
{
	public static float Round(float val)
	{
		// Math.Round rounds midpoints to even: 2.5f gives 2, 3.5f gives 4.
		return (float)Math.Round(val);
	}
}
