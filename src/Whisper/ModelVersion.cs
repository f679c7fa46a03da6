/*
 * Data-contract struct describing a model's size, language support and tensor compression, with a
 * display string built from those fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Whisper
{
	[DataContract]
	public readonly struct ModelVersion
	{
		[DataMember]
		public readonly eModelSize size;
		[DataMember]
		[MarshalAs(UnmanagedType.U1)]
		public readonly bool multilingual;

		/// <summary>
		/// Compression is stored as a raw byte but serialised under the tensorCompression name.
		/// </summary>
		[DataMember(Name = nameof(tensorCompression))]
		private readonly byte m_compression;
		
		[IgnoreDataMember]
		public eTensorCompression tensorCompression
			=> (eTensorCompression)m_compression;

		public override string ToString()
		{
			string lang = multilingual ? "multilingual" : "English";
			string comp = tensorCompression.ToString().ToLowerInvariant();
			return $"Whisper {size} {lang}, {comp}";
		}
	}
}
