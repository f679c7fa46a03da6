/*
 * Serialises TranscribeOptions through OptionsWrite.write, copies the native blob into a byte
 * array and compares it with an expected sequence of 32-bit ints built by hand.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

namespace Whisper.Tests
{
	public class OptionsWriteTests
	{
		static byte[] write(TranscribeOptions options)
		{
			using (var blob = OptionsWrite.write(options))
			{
				IntPtr pointer = blob;
				// The blob's first int is its own total length in bytes, so it sizes the copy.
				var result = new byte[Marshal.ReadInt32(pointer)];
				Marshal.Copy(pointer, result, 0, result.Length);
				return result;
			}
		}

		static byte[] ints(params int[] values)
		{
			var result = new byte[values.Length * 4];
			Buffer.BlockCopy(values, 0, result, 0, result.Length);
			return result;
		}

		static int bits(float f)
			=> BitConverter.SingleToInt32Bits(f);

		[Fact]
		public void writesSetFieldsInOrder()
		{
			var options = new TranscribeOptions
			{
				compressionRatioThreshold = 2.4f,
				initialPrompt = "",
				wordTimestamps = true,
				clipTimestamps = new List<float> { 1.5f },
				decodingOptions = new DecodingOptions { beamSize = 5, prefix = "ab" },
			};

			// Ten ints, so 40 bytes: the length, a mask of the fields that are set, then the set
			// fields' values. The empty prompt writes a length of 0, and "ab" writes length 2
			// followed by both UTF-16 chars packed into one int.
			byte[] expected = ints(
				40, 0x2000 | 0x800 | 0x80 | 0x20 | 0x2,
				bits(2.4f),
				0,
				1, bits(1.5f),
				0x40 | 0x4,
				5,
				2, 'a' | 'b' << 16);
			Assert.Equal(expected, write(options));
		}

		[Fact]
		public void emptyTemperaturesAndUnsetFieldsWriteNothing()
		{
			// With nothing set, or only empty arrays, the blob is just the 8-byte length and a
			// zero mask.
			Assert.Equal(ints(8, 0), write(new TranscribeOptions()));
			Assert.Equal(ints(8, 0), write(new TranscribeOptions { temperatures = new float[0], clipTimestamps = new float[0] }));
		}

		[Fact]
		public void writesTemperaturesAndDebugFlags()
		{
			byte[] blob = write(new TranscribeOptions { temperatures = new[] { 0.5f }, debugLoggingFlags = 3 });
			// The blob is 18 bytes: four ints, then the debug flags as a 2-byte value, so the tail
			// is compared separately.
			Assert.Equal(ints(18, 0x1001, 1, bits(0.5f)), blob.AsSpan(0, 16).ToArray());
			Assert.Equal(new byte[] { 3, 0 }, blob.AsSpan(16).ToArray());
		}
	}
}
