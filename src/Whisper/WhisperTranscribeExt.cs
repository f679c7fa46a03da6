/*
 * Managed helpers over the native transcription interface. They pass callbacks or sinks that
 * collect native results into managed collections. They also serialise TranscribeOptions into a
 * native blob that lives only for a single call.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Whisper
{
	public static partial class WhisperTranscribeExt
	{
		private sealed class CaptureSink : iCaptureDeviceSink
		{
			public CaptureDevice[] arr;
			/// <summary>
			/// arr is created here, so resize must run before any setItem.
			/// </summary>
			void iCaptureDeviceSink.resize(int count)
				=> arr = new CaptureDevice[count];
			void iCaptureDeviceSink.setItem(int idx, in CaptureDevice dev)
				=> arr[idx] = dev;
		}

		public static IEnumerable<(string id, string name)> supportedLanguages(this iWhisperTranscribe wt)
		{
			var list = new List<(string id, string name)>();
			pfnSupportedLanguage proc = (id, name, pv) =>
			{
				// Exceptions are returned as their HResult instead of being thrown out of the
				// callback; 0 reports success.
				try
				{
					list.Add((id, name));
					return 0;
				}
				catch (Exception e)
				{
					return e.HResult;
				}
			};
			wt.supportedLanguages(proc, IntPtr.Zero);
			return list;
		}

		public static CaptureDevice[] listCaptureDevices(this iWhisperTranscribe wt)
		{
			var sink = new CaptureSink();
			wt.listCaptureDevices(sink);
			return sink.arr;
		}

		public static void transcribeFile(this iWhisperTranscribe wt, in InputFileOptions fileOptions, string path, ViewModels.iTextDestination sinkManaged, TranscribeOptions options)
		{
			var sink = new Transcribe.TextSinkConsumer(sinkManaged);
			// The blob is freed as soon as transcribeFile returns.
			using (var blob = OptionsWrite.write(options))
			{
				wt.transcribeFile(fileOptions, path, sink, blob);
			}
		}


		public static iGameChatSession gameChatSession(this iWhisperTranscribe wt, iGameChatSink sink, in GameChatOptions chat)
		{
			if (chat.transcribe == null)
			{
				// Without transcribe options, a default blob is passed, which converts to a zero
				// pointer.
				return wt.gameChatSession(sink, chat.gameChat, default);
			}
			else
			{
				using (var blob = OptionsWrite.write(chat.transcribe))
				{
					return wt.gameChatSession(sink, chat.gameChat, blob);
				}
			}
		}

		public static iAudioTrack[] audioFileInfo(this iWhisperTranscribe wt, string path, out TimeSpan duration)
		{
			if (!File.Exists(path))
				throw new FileNotFoundException("Audio file is missing: " + path);

			iAudioTrack[] result = null;
			pfnAudioTracks proc = (tracks, tracksCount, _) =>
			{
				try
				{
					if (tracks != IntPtr.Zero && tracksCount > 0)
					{
						result = copyTracks(tracks, tracksCount);
					}
					return 0;
				}
				catch (Exception e)
				{
					return e.HResult;
				}
			};

			wt.audioFileInfo(path, out var dur, proc, default);
			duration = TimeSpan.FromTicks(dur);
			// If no callback arrives, or it reports no tracks, the result is an empty array, not
			// null.
			return result ?? Array.Empty<iAudioTrack>();
		}
	}
}
