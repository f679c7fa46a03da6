/*
 * Turns the native audio-track records given to a pfnAudioTracks callback into managed iAudioTrack
 * objects. copyTracks reads tracksCount records from the pointer and copies every field into a
 * private, read-only AudioTrack, so the results can be kept after the callback returns.
 */
using System;

namespace Whisper
{
	public static partial class WhisperTranscribeExt
	{
		private sealed class AudioTrack : iAudioTrack
		{
			public string name { get; }
			public string language { get; }
			public string codec { get; }
			public int sampleRate { get; }
			public int stream { get; }
			public byte channels { get; }

			public AudioTrack(in AudioTrackInterop track)
			{
				name = track.name;
				language = track.language;
				codec = track.codec;
				sampleRate = track.sampleRate;
				stream = track.stream;
				channels = track.channels;
			}
		}

		/// <summary>
		/// Copies the native records, whose strings live only while the callback runs.
		/// </summary>
		private static unsafe iAudioTrack[] copyTracks(IntPtr tracks, int tracksCount)
		{
			// A count of 0 gives an empty span and an empty array.
			var records = new ReadOnlySpan<AudioTrackInterop>((void*)tracks, tracksCount);
			var result = new iAudioTrack[tracksCount];
			for (int i = 0; i < tracksCount; i++)
				result[i] = new AudioTrack(in records[i]);
			return result;
		}
	}
}
