/*
 * Decodes a variable-length unsigned integer from a stream. The leading bits of the first byte
 * give the total length, and the remaining bits plus any extra bytes form the value in big-endian
 * order.
 */
using System;
using System.Buffers.Binary;
using System.IO;

namespace Cgml
{
	/// <summary>
	/// Variable-length encoding of unsigned integers.
	/// </summary>
	internal static class MultiByte
	{
		public static uint decode(Stream stream)
		{
			int first = stream.ReadByte();
			if (first < 0)
				throw new EndOfStreamException();

			// High bit set means a single byte whose low 7 bits are the value, so 0x85 gives 5.
			if ((first & 0x80) != 0)
				return (uint)(first & 0x7F);

			if ((first & 0xC0) == 0x40)
			{
				int second = stream.ReadByte();
				if (second < 0)
					throw new EndOfStreamException();
				// Two bytes: 0x41 0x02 gives (1 << 8) | 2 = 258.
				return (uint)(((first & 0x3F) << 8) | second);
			}

			byte[] buffer = new byte[4];
			if ((first & 0xE0) == 0x20)
			{
				readTail(stream, buffer, 2);
				buffer[1] = (byte)(first & 0x1F);
				return BinaryPrimitives.ReadUInt32BigEndian(buffer);
			}

			if ((first & 0xF0) == 0x10)
			{
				readTail(stream, buffer, 1);
				buffer[0] = (byte)(first & 0x0F);
				return BinaryPrimitives.ReadUInt32BigEndian(buffer);
			}

			// A first byte of exactly 8 is followed by a full four-byte value.
			if (first == 8)
			{
				stream.ReadExactly(buffer);
				return BinaryPrimitives.ReadUInt32BigEndian(buffer);
			}

			throw new ArgumentOutOfRangeException();
		}

		private static void readTail(Stream stream, byte[] arr, int offset)
		{
			int remaining = arr.Length - offset;
			while (remaining > 0)
			{
				int read = stream.Read(arr, offset, remaining);
				if (read <= 0)
					throw new EndOfStreamException();
				offset += read;
				remaining -= read;
			}
		}
	}
}
