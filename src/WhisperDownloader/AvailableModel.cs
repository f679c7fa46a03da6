/*
 * Describes a locally available model by id and size in bytes, with value equality over both
 * fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace WhisperDownloader
{
	/// <summary>
	/// A model available locally, with its size in bytes.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public readonly struct AvailableModel : IEquatable<AvailableModel>
	{
		public readonly string id;
		public readonly long bytes;

		public override string ToString()
		{
			// Shows hyphens as spaces, so an id of "small-q5" displays as "small q5".
			return id.Replace('-', ' ');
		}

		internal AvailableModel(string id, long bytes)
		{
			this.id = id;
			this.bytes = bytes;
		}

		public bool Equals(AvailableModel other)
		{
			return id == other.id && bytes == other.bytes;
		}

		public override bool Equals([NotNullWhen(true)] object obj)
		{
			if (obj is AvailableModel other)
				return Equals(other);
			return false;
		}

		public override int GetHashCode()
		{
			// Hashes the same two fields Equals compares, so equal values hash alike.
			return HashCode.Combine(id, bytes);
		}
	}
}
