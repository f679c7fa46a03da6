/*
 * Holds 32 opaque bytes as four 64-bit fields. The byte constructor reinterprets the span in
 * machine byte order and rejects any length other than 32.
 */
using System;
using System.Runtime.InteropServices;

namespace ServiceContract
{
	/// <summary>
	/// 32-byte opaque token.
	/// </summary>
	public readonly struct Token
	{
		private readonly ulong e0;
		private readonly ulong e1;
		private readonly ulong e2;
		private readonly ulong e3;

		public Token()
		{
			e0 = 0;
			e1 = 0;
			e2 = 0;
			e3 = 0;
		}

		public Token(ReadOnlySpan<byte> bytes)
		{
			if (bytes.Length != 32)
				throw new ArgumentException();

			ReadOnlySpan<ulong> elements = MemoryMarshal.Cast<byte, ulong>(bytes);
			e0 = elements[0];
			e1 = elements[1];
			e2 = elements[2];
			e3 = elements[3];
		}
	}
}
