/*
 * Mirrors a natively filled record for one audio track: three UTF-16 string pointers plus sample
 * rate, stream and channel count. Each string property reads the native memory again every time it
 * is accessed.
 */
using System;
using System.Runtime.InteropServices;

namespace Whisper
{
	public readonly struct AudioTrackInterop
	{
		private readonly IntPtr m_name;
		private readonly IntPtr m_language;
		private readonly IntPtr m_codec;

		internal string name
			=> Marshal.PtrToStringUni(m_name);
		internal string language
			=> Marshal.PtrToStringUni(m_language);
		internal string codec
			=> Marshal.PtrToStringUni(m_codec);

		internal readonly int sampleRate;
		internal readonly int stream;
		internal readonly byte channels;


		internal AudioTrackInterop(IntPtr name, IntPtr language, IntPtr codec, int sampleRate, int stream, byte channels)
		{
			m_name = name;
			m_language = language;
			m_codec = codec;
			this.sampleRate = sampleRate;
			this.stream = stream;
			this.channels = channels;
		}
	}
}
