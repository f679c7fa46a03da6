/*
 * Checks AvailableModels.read against a binary catalogue written as availableModels.bin into a
 * fresh temporary folder: each test builds the file from separate header and body parts, then
 * reads it back. A well-formed file gives model ids and byte sizes. A missing file or a different
 * header gives null rather than an exception. A body cut short inside a record throws
 * EndOfStreamException.
 */
using System.IO;
using WhisperDownloader;
using Xunit;

namespace Whisper.Tests
{
	public class AvailableModelsTests
	{
		static readonly byte[] header = { 0x57, 0x53, 0x50, 0x52 }; // 1380995927, little-endian

		/// <summary>
		/// Writes the parts back to back in argument order, so a test can pair any header with any
		/// body; the random folder name keeps tests from sharing a file.
		/// </summary>
		static string folderWith(params byte[][] parts)
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			using (var file = File.Create(Path.Combine(folder, "availableModels.bin")))
			{
				foreach (byte[] part in parts)
					file.Write(part, 0, part.Length);
			}
			return folder;
		}

		// Two models: "tiny-en" of 258 bytes (0x41 0x02), "base" of 3e9 bytes in the 5-byte form.
		static readonly byte[] body =
		{
			0x82,
			0x87, (byte)'t', (byte)'i', (byte)'n', (byte)'y', (byte)'-', (byte)'e', (byte)'n', 0x41, 0x02,
			0x84, (byte)'b', (byte)'a', (byte)'s', (byte)'e', 0x08, 0xB2, 0xD0, 0x5E, 0x00,
		};

		[Fact]
		public void readsNamesAndSizes()
		{
			AvailableModel[] models = AvailableModels.read(folderWith(header, body));

			Assert.Equal(new[] { "tiny-en", "base" }, System.Array.ConvertAll(models, m => m.id));
			Assert.Equal(new[] { 258L, 3000000000L }, System.Array.ConvertAll(models, m => m.bytes));
			Assert.Equal("tiny en", models[0].ToString());
		}

		[Fact]
		public void missingFileOrWrongHeaderGivesNull()
		{
			string empty = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(empty);
			Assert.Null(AvailableModels.read(empty));
			Assert.Null(AvailableModels.read(folderWith(new byte[] { 1, 2, 3, 4 }, body)));
		}

		[Fact]
		public void truncatedFileThrows()
		{
			// Dropping the last two bytes ends the file inside the second record, so the reader
			// runs out of data instead of returning a shorter list.
			byte[] cut = new byte[body.Length - 2];
			System.Array.Copy(body, cut, cut.Length);
			Assert.Throws<EndOfStreamException>(() => AvailableModels.read(folderWith(header, cut)));
		}
	}
}
