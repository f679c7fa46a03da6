/*
 * Serialises transcription options into one length-prefixed, little-endian byte buffer, then
 * copies it into CoTaskMem memory that is handed to native code as a pointer. The buffer opens
 * with a 4-byte total length. Each options struct then writes a 4-byte field bitmask, followed by
 * the payloads of the set fields in call order. WriteContext reserves the mask slot when it is
 * constructed and fills it on Dispose, so fields must be written inside its using scope. Decoding
 * options, when present, are nested after the transcribe fields and flagged by a mask bit.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Whisper
{
	using Transcribe;

	/// <summary>
	/// Serialises option structures for native methods.
	/// </summary>
	static class OptionsWrite
	{
		public static OptionsBlob write(TranscribeOptions options)
			=> new OptionsBlob(writeToList(options));

		private static List<byte> writeToList(TranscribeOptions options)
		{
			var list = new List<byte>();
			// Reserves the total-length slot at offset 0. It is filled after everything else is
			// written, so the length includes the header itself.
			list.addHeader();

			write(options, list);

			uint length = checked((uint)list.Count);
			list.storeHeader(0, length);
			return list;
		}

		private static List<byte> write(TranscribeOptions options, List<byte> list)
		{
			// The mask is stored when ctx is disposed at method end, after any nested decoding
			// options are appended. Its slot was reserved first, so it still precedes all
			// payloads.
			using var ctx = new WriteContext(list);

			ctx.temperatures(options.temperatures);
			ctx.fp32(options.compressionRatioThreshold, eOptionsField.CompressionRatioThreshold);
			ctx.fp32(options.logprobThreshold, eOptionsField.LogprobThreshold);
			ctx.fp32(options.noSpeechThreshold, eOptionsField.NoSpeechThreshold);
			ctx.boolean(options.conditionOnPreviousText, eOptionsField.ConditionOnPreviousText);
			ctx.str(options.initialPrompt, eOptionsField.InitialPrompt);
			ctx.boolean(options.carryInitialPrompt, eOptionsField.CarryInitialPrompt);
			ctx.boolean(options.wordTimestamps, eOptionsField.WordTimestamps);
			ctx.str(options.prependPunctuations, eOptionsField.PrependPunctuations);
			ctx.str(options.appendPunctuations, eOptionsField.AppendPunctuations);
			ctx.val(options.hallucinationSilenceThreshold, eOptionsField.HallucinationSilenceThreshold);
			if (options.clipTimestamps != null)
			{
				// 2048u is passed directly as the field bit. An empty list writes nothing.
				ctx.arr(options.clipTimestamps, 2048u);
			}
			if (options.debugLoggingFlags != 0)
			{
				ctx.val<ushort>((ushort)options.debugLoggingFlags, eOptionsField.DebugFlags);
			}

			if (options.decodingOptions != null)
			{
				// This bit marks that a second mask-and-payload block follows.
				ctx.boolean(true, eOptionsField.DecodingOptions);
				write(list, options.decodingOptions);
			}

			return list;
		}

		private static void write(List<byte> list, DecodingOptions options)
		{
			using var ctx = new WriteContext(list);

			ctx.int32(options.sampleLen, eDecodingOptionsField.SampleLen);
			ctx.int32(options.bestOf, eDecodingOptionsField.BestOf);
			ctx.int32(options.beamSize, eDecodingOptionsField.BeamSize);
			ctx.fp32(options.patience, eDecodingOptionsField.Patience);
			ctx.fp32(options.lengthPenalty, eDecodingOptionsField.LengthPenalty);

			ctx.str(options.prompt, eDecodingOptionsField.Prompt);
			ctx.str(options.prefix, eDecodingOptionsField.Prefix);
			ctx.boolean(options.suppressNonSpeechTokens, eDecodingOptionsField.SuppressNonSpeechTokens);
			ctx.str(options.suppressCustom, eDecodingOptionsField.SuppressCustom);
			ctx.boolean(options.suppressBlank, eDecodingOptionsField.SuppressBlank);
			ctx.boolean(options.withoutTimestamps, eDecodingOptionsField.WithoutTimestamps);
			ctx.val(options.maxInitialTimestamp, eDecodingOptionsField.MaxInitialTimestamp);
			ctx.boolean(options.unicodeFilter, eDecodingOptionsField.UnicodeFilter);
		}

		private static int addHeader(this List<byte> list)
		{
			int offset = list.Count;
			// Appends a 4-byte placeholder and returns its offset for a later storeHeader.
			Span<byte> span = stackalloc byte[4];
			list.AddRange(span);
			return offset;
		}

		private static void storeHeader(this List<byte> list, int offset, uint val)
		{
			var span = ListAccessors<byte>.instance.asSpan(list);
			span = span.Slice(offset, 4);
			// Overwrites the placeholder in little-endian order.
			BinaryPrimitives.WriteUInt32LittleEndian(span, val);
		}

		private ref struct WriteContext
		{
			public readonly List<byte> list;
			private readonly int headerOffset;
			/// <summary>
			/// Bitmask of the fields written so far; each write ORs its field bit in.
			/// </summary>
			private uint fields;

			public WriteContext(List<byte> list)
			{
				this.list = list;
				headerOffset = list.addHeader();
				fields = 0;
			}
			public void Dispose()
			{
				list.storeHeader(headerOffset, fields);
			}

			private void int32(int val)
			{
				Span<byte> span = stackalloc byte[4];
				BinaryPrimitives.WriteInt32LittleEndian(span, val);
				list.AddRange(span);
			}
			public void arr<T>(IReadOnlyList<T> val, uint field) where T : unmanaged
			{
				// An empty array sets no bit and writes nothing, the same as an absent one.
				if (val.Count <= 0)
					return;
				fields |= field;
				int32(val.Count);
				// The payload is a 4-byte count followed by the raw elements, so 3 floats write 4
				// + 12 = 16 bytes.
				list.AddRange(MemoryMarshal.AsBytes(val.span()));
			}

			public void temperatures(IReadOnlyList<float> val)
				=> arr(val, 1u);

			private void fp32(float? val, uint field)
			{
				if (!val.HasValue)
					return;
				fields |= field;
				// Floats are written as their IEEE bit pattern.
				int32(BitConverter.SingleToInt32Bits(val.Value));
			}
			public void fp32(float? val, eOptionsField field)
				=> fp32(val, (uint)field);
			public void fp32(float? val, eDecodingOptionsField field)
				=> fp32(val, (uint)field);

			private void boolean(bool val, uint field)
			{
				// A boolean carries no payload: true only sets its bit, and false leaves it clear.
				if (!val)
					return;
				fields |= field;
			}
			public void boolean(bool val, eOptionsField field)
				=> boolean(val, (uint)field);
			public void boolean(bool val, eDecodingOptionsField field)
				=> boolean(val, (uint)field);

			private void str(string val, uint field)
			{
				if (val == null)
					return;
				fields |= field;
				// The length is in UTF-16 code units and the chars follow at 2 bytes each, so
				// "abc" writes 4 + 6 bytes. An empty string still sets its bit and writes a length
				// of 0.
				int32(val.Length);
				list.AddRange(MemoryMarshal.AsBytes(val.AsSpan()));
			}
			public void str(string val, eOptionsField field)
				=> str(val, (uint)field);
			public void str(string val, eDecodingOptionsField field)
				=> str(val, (uint)field);

			private unsafe void val<T>(T? nullable, uint field) where T : unmanaged
			{
				if (!nullable.HasValue)
					return;
				fields |= field;
				T value = nullable.Value;
				var span = new ReadOnlySpan<T>(&value, 1);
				// Writes the raw bytes of T in native layout, with no length prefix.
				list.AddRange(MemoryMarshal.AsBytes(span));
			}
			public void val<T>(T? value, eOptionsField field) where T : unmanaged
				=> val(value, (uint)field);
			public void val<T>(T? value, eDecodingOptionsField field) where T : unmanaged
				=> val(value, (uint)field);
			public void int32(int? value, eDecodingOptionsField field)
			{
				if (!value.HasValue)
					return;
				fields |= (uint)field;
				int32(value.Value);
			}
		}

		public struct OptionsBlob : IDisposable
		{
			private IntPtr pointer;

			/// <summary>
			/// Copies the bytes into CoTaskMem memory whose address converts implicitly to IntPtr.
			/// Dispose frees it and zeroes the pointer, so a second Dispose does nothing.
			/// </summary>
			public unsafe OptionsBlob(List<byte> list)
			{
				var span = list.span();
				pointer = Marshal.AllocCoTaskMem(span.Length);
				if (pointer == IntPtr.Zero)
					throw new OutOfMemoryException();
				var dst = new Span<byte>((void*)pointer, span.Length);
				span.CopyTo(dst);
			}

			public void Dispose()
			{
				if (pointer != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pointer);
					pointer = IntPtr.Zero;
				}
			}

			public static implicit operator IntPtr(OptionsBlob blob)
				=> blob.pointer;
		}
	}
}
