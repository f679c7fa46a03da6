/*
 * Reads a model list file shared between processes, holding a named system mutex while the file is
 * checked and parsed. The file holds a four-byte little-endian header and a variable-length count.
 * Then, for each model, come a variable-length name length, the ASCII name bytes and a
 * variable-length size. A missing file or wrong header yields null; not getting the mutex within
 * 500 ms throws TimeoutException.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using System.Threading;
using Cgml;

namespace WhisperDownloader
{
	/// <summary>
	/// Reads the list of available models, shared between processes.
	/// </summary>
	public static class AvailableModels
	{
		private const string mutexName = "9d99fc27-b64c-42ff-a204-2cc52d33c30f";
		private const int msTimeout = 500;
		private const string fileName = "availableModels.bin";
		private const uint fileHeader = 1380995927u;

		private static AvailableModel[] readBinary(string path)
		{
			string readName(Stream stream)
			{
				byte[] bytes = new byte[(int)MultiByte.decode(stream)];
				stream.ReadExactly(bytes);
				return Encoding.ASCII.GetString(bytes);
			}

			bool readHeader(Stream stream)
			{
				byte[] bytes = new byte[4];
				stream.ReadExactly(bytes);
				return BinaryPrimitives.ReadUInt32LittleEndian(bytes) == fileHeader;
			}

			using (var lck = new Lock())
			{
				if (!File.Exists(path))
					return null;

				using (FileStream stream = File.OpenRead(path))
				{
					if (!readHeader(stream))
						return null;

					// Counts and sizes use the MultiByte encoding, so each size fits in 32 bits.
					int count = (int)MultiByte.decode(stream);
					AvailableModel[] result = new AvailableModel[count];
					for (int i = 0; i < count; i++)
					{
						string name = readName(stream);
						long bytes = MultiByte.decode(stream);
						result[i] = new AvailableModel(name, bytes);
					}
					return result;
				}
			}
		}

		public static AvailableModel[] read(string folder)
		{
			return readBinary(Path.Combine(folder, fileName));
		}

		private static readonly Mutex mutex = new Mutex(false, mutexName);

		/// <summary>
		/// A ref struct with a Dispose method, usable in a using statement; the locked flag
		/// releases the mutex at most once.
		/// </summary>
		private ref struct Lock
		{
			private bool locked;

			public Lock()
			{
				if (!mutex.WaitOne(msTimeout))
					throw new TimeoutException();
				locked = true;
			}

			public void Dispose()
			{
				if (locked)
				{
					locked = false;
					mutex.ReleaseMutex();
				}
			}
		}
	}
}
