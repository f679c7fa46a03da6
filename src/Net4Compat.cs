/*
 * Extension methods and helpers standing in for newer .NET APIs. They cover span-based encoding
 * and StringBuilder calls through pinned pointers, stream and dictionary helpers,
 * ConditionalWeakTable helpers, clamping, and a 64-bit tick count from kernel32. None of them
 * keeps state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Replacements for APIs missing from .NET Framework.
/// </summary>
public static class Net4Compat
{
	/// <summary>
	/// GetTickCount64 returns milliseconds since system start as a 64-bit value, so it does not
	/// wrap like a 32-bit tick count.
	/// </summary>
	[DllImport("kernel32.dll", EntryPoint = "GetTickCount64", ExactSpelling = true)]
	private static extern long GetTickCount64();

	public static void AddRange<T>(this List<T> list, ReadOnlySpan<T> span) where T : unmanaged
	{
		Whisper.ListAccessors<T>.instance.addRange(list, span);
	}

	/// <summary>
	/// Returns the prefix left after dropping trailing bytes equal to trimElement. For [1,0,0]
	/// trimming 0 this gives [1], and a span made only of that byte gives an empty span.
	/// </summary>
	public static Span<byte> TrimEnd(this Span<byte> span, byte trimElement)
	{
		int length = span.Length;
		while (length > 0)
		{
			int last = length - 1;
			if (span[last] != trimElement)
				return span.Slice(0, length);
			length = last;
		}
		return Span<byte>.Empty;
	}

	/// <summary>
	/// Pins the span so the pointer overload of Encoding.GetString can read it.
	/// </summary>
	public static unsafe string GetString(this Encoding enc, ReadOnlySpan<byte> span)
	{
		fixed (byte* ptr = span)
			return enc.GetString(ptr, span.Length);
	}

	public static unsafe void GetBytes(this Encoding enc, string str, Span<byte> span)
	{
		fixed (char* chars = str)
		fixed (byte* bytes = span)
		{
			int count = enc.GetByteCount(chars, str.Length);
			// Encodes only when the whole string fits; a span that is too short throws instead of
			// receiving a partial result.
			if (count > span.Length)
				throw new ArgumentOutOfRangeException();
			enc.GetBytes(chars, str.Length, bytes, count);
		}
	}

	public static unsafe int GetCharCount(this Encoding enc, ReadOnlySpan<byte> span)
	{
		fixed (byte* ptr = span)
			return enc.GetCharCount(ptr, span.Length);
	}

	public static unsafe int GetChars(this Encoding enc, ReadOnlySpan<byte> span, Span<char> text)
	{
		fixed (byte* bytes = span)
		fixed (char* chars = text)
			return enc.GetChars(bytes, span.Length, chars, text.Length);
	}

	public static unsafe void Append(this StringBuilder sb, ReadOnlySpan<char> chars)
	{
		fixed (char* ptr = chars)
			sb.Append(ptr, chars.Length);
	}

	public static long tickCount64 => GetTickCount64();

	/// <summary>
	/// Applies min first, then max, so if min exceeds max the result is max; clamp(15, 0, 10) gives
	/// 10.
	/// </summary>
	public static int clamp(int v, int min, int max)
	{
		v = Math.Max(v, min);
		v = Math.Min(v, max);
		return v;
	}

	public static float clamp(float v, float min, float max)
	{
		v = Math.Max(v, min);
		v = Math.Min(v, max);
		return v;
	}

	/// <summary>
	/// Stream.Read may return fewer bytes than asked, so this loops until the array is full and
	/// throws EndOfStreamException if the stream ends first.
	/// </summary>
	public static void ReadExactly(this Stream stream, byte[] arr)
	{
		int offset = 0;
		int remaining = arr.Length;
		while (remaining > 0)
		{
			int read = stream.Read(arr, offset, remaining);
			if (read <= 0)
				throw new EndOfStreamException();
			offset += read;
			remaining -= read;
		}
	}

	public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
	{
		if (dict.ContainsKey(key))
			return false;
		dict.Add(key, value);
		return true;
	}

	public static void AppendJoin(this StringBuilder sb, string separator, IEnumerable<string> values)
	{
		bool first = true;
		foreach (string value in values)
		{
			if (first)
				first = false;
			else
				sb.Append(separator);
			sb.Append(value);
		}
	}

	public static void AddOrUpdate<TKey, TValue>(this ConditionalWeakTable<TKey, TValue> table, TKey key, TValue value)
		where TKey : class
		where TValue : class
	{
		// ConditionalWeakTable.Add throws on an existing key, so any old entry is removed before
		// adding.
		table.Remove(key);
		table.Add(key, value);
	}

	public static void TryAdd<TKey, TValue>(this ConditionalWeakTable<TKey, TValue> table, TKey key, TValue value)
		where TKey : class
		where TValue : class
	{
		if (table.TryGetValue(key, out _))
			return;
		table.Add(key, value);
	}

	public static IEnumerable<KeyValuePair<TKey, TValue>> list<TKey, TValue>(this ConditionalWeakTable<TKey, TValue> table)
		where TKey : class
		where TValue : class
	{
		return Whisper.WeakTableList<TKey, TValue>.list(table);
	}

	public static ReadOnlySpan<T> span<T>(this IReadOnlyList<T> list) where T : unmanaged
	{
		// Lists go through CollectionUtils.span and arrays convert implicitly. Any other
		// IReadOnlyList is first copied into a new List, which then takes the List branch.
		if (list is List<T> lst)
			return Whisper.CollectionUtils.span<T>(lst);
		if (list is T[] arr)
			return arr;
		return span<T>(list.ToList());
	}

	public static string[] Split(this string str, char c, StringSplitOptions options)
	{
		return str.Split(new char[] { c }, options);
	}
}
