using ComLight;
using System;
using System.Runtime.InteropServices;

namespace Whisper
{
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate int pfnSupportedLanguage([MarshalAs(UnmanagedType.LPWStr)] string id, [MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr pv);

	/// <summary>
	/// tracks points at tracksCount <see cref="AudioTrackInterop"/> records, valid during the call.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate int pfnAudioTracks(IntPtr tracks, int tracksCount, IntPtr pv);

	/// <summary>
	/// A loaded model; <see cref="WhisperTranscribeExt"/> wraps these methods.
	/// </summary>
	[ComInterface("91e0969f-3deb-4df8-9757-07af0eeb7dd8", Exports.impl)]
	public interface iWhisperTranscribe
	{
		void supportedLanguages(pfnSupportedLanguage pfn, IntPtr pv);
		void listCaptureDevices(iCaptureDeviceSink sink);
		/// <summary>
		/// options is the blob of <see cref="OptionsWrite"/>.
		/// </summary>
		void transcribeFile(in InputFileOptions fileOptions, string path, iSegmentsSink sink, IntPtr options);
		iGameChatSession gameChatSession(iGameChatSink sink, in GameChatParams gameChat, IntPtr options);
		/// <summary>
		/// duration is in TimeSpan ticks.
		/// </summary>
		void audioFileInfo(string path, out long duration, pfnAudioTracks pfn, IntPtr pv);
	}
}
