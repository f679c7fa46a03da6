/*
 * Converts language codes of up to four ASCII characters to and from a little-endian uint, with 0
 * meaning no language.
 */
using System;
using System.Buffers.Binary;
using System.Text;

namespace Whisper
{
	public static class WhisperUtils
	{
		public static string languageId(uint packed)
		{
			if (packed == 0)
				return null;

			Span<byte> dst = stackalloc byte[4];
			BinaryPrimitives.WriteUInt32LittleEndian(dst, packed);
			// Trailing zero padding is dropped, so "en" round-trips as two characters.
			dst = dst.TrimEnd((byte)0);
			return Encoding.ASCII.GetString(dst);
		}

		public static uint languageId(string id)
		{
			if (string.IsNullOrEmpty(id))
				return 0;

			var encoding = Encoding.ASCII;
			if (encoding.GetByteCount(id) > 4)
				throw new ArgumentOutOfRangeException();

			Span<byte> bytes = stackalloc byte[4];
			encoding.GetBytes(id, bytes);

			return BinaryPrimitives.ReadUInt32LittleEndian(bytes);
		}
	}
}
