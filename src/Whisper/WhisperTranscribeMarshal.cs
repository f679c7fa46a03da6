/*
 * Binds a native loaded-model object to the iWhisperTranscribe interface. toManaged maps a null
 * pointer to null and otherwise builds iWhisperTranscribe_proxy, which reads the object's vtable
 * once and turns slots 3 to 7 into StdCall delegates. Each interface method calls its delegate
 * with the native pointer first and turns a failing HRESULT into an exception. Managed sinks are
 * wrapped as native objects for one call, and a returned game chat session gets its own proxy.
 */
using ComLight;
using System;
using System.Runtime.InteropServices;

namespace Whisper
{
	/// <summary>
	/// StdCall vtable signatures for iWhisperTranscribe; sinks are native objects made by their
	/// marshalers.
	/// </summary>
	internal static class iWhisperTranscribe_native
	{
		/// <summary>
		/// Each delegate takes the native this pointer first and returns an HRESULT.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int supportedLanguages(nint pThis, pfnSupportedLanguage pfn, nint pv);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int listCaptureDevices(nint pThis, nint sink);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int transcribeFile(nint pThis, in InputFileOptions fileOptions, [MarshalAs(UnmanagedType.LPWStr)] string path, nint sink, nint options);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int gameChatSession(nint pThis, nint sink, in GameChatParams gameChat, nint options, out nint session);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int audioFileInfo(nint pThis, [MarshalAs(UnmanagedType.LPWStr)] string path, out long duration, pfnAudioTracks pfn, nint pv);
	}

	/// <summary>
	/// Wraps a native implementation of <see cref="iWhisperTranscribe"/>.
	/// </summary>
	internal sealed class iWhisperTranscribe_proxy : RuntimeClass, iWhisperTranscribe
	{
		private readonly iWhisperTranscribe_native.supportedLanguages m_supportedLanguages;
		private readonly iWhisperTranscribe_native.listCaptureDevices m_listCaptureDevices;
		private readonly iWhisperTranscribe_native.transcribeFile m_transcribeFile;
		private readonly iWhisperTranscribe_native.gameChatSession m_gameChatSession;
		private readonly iWhisperTranscribe_native.audioFileInfo m_audioFileInfo;

		/// <summary>
		/// attach goes through to RuntimeClass; loadModel passes true, so the proxy owns the
		/// reference it received.
		/// </summary>
		internal static iWhisperTranscribe_proxy create(IntPtr nativePointer, bool attach)
		{
			// 5 matches the five methods read from slots 3 to 7, after IUnknown's three.
			return new iWhisperTranscribe_proxy(nativePointer, readVirtualTable(nativePointer, 5), attach);
		}

		private iWhisperTranscribe_proxy(IntPtr nativePointer, IntPtr[] vtbl, bool attach)
			: base(nativePointer, vtbl, attach, WhisperTranscribeMarshal.s_iid)
		{
			// Slot order must match the native method order; a mismatch calls the wrong function
			// with the wrong signature.
			m_supportedLanguages = Marshal.GetDelegateForFunctionPointer<iWhisperTranscribe_native.supportedLanguages>(vtbl[3]);
			m_listCaptureDevices = Marshal.GetDelegateForFunctionPointer<iWhisperTranscribe_native.listCaptureDevices>(vtbl[4]);
			m_transcribeFile = Marshal.GetDelegateForFunctionPointer<iWhisperTranscribe_native.transcribeFile>(vtbl[5]);
			m_gameChatSession = Marshal.GetDelegateForFunctionPointer<iWhisperTranscribe_native.gameChatSession>(vtbl[6]);
			m_audioFileInfo = Marshal.GetDelegateForFunctionPointer<iWhisperTranscribe_native.audioFileInfo>(vtbl[7]);
		}

		void iWhisperTranscribe.supportedLanguages(pfnSupportedLanguage pfn, IntPtr pv)
		{
			ErrorCodes.throwForHR(m_supportedLanguages(m_nativePointer, pfn, pv));
		}

		void iWhisperTranscribe.listCaptureDevices(iCaptureDeviceSink sink)
		{
			// addRef is false, so the native side gets no extra reference of its own; a null sink
			// becomes a null pointer.
			ErrorCodes.throwForHR(m_listCaptureDevices(m_nativePointer, CaptureDeviceSinkMarshal.toNative(sink, false)));
			// The native sink lives as long as the managed one; keep that one until the call ends.
			GC.KeepAlive(sink);
		}

		void iWhisperTranscribe.transcribeFile(in InputFileOptions fileOptions, string path, iSegmentsSink sink, IntPtr options)
		{
			// options goes through untouched as a raw pointer.
			ErrorCodes.throwForHR(m_transcribeFile(m_nativePointer, in fileOptions, path, SegmentsSinkMarshal.toNative(sink, false), options));
			// The sink must outlive the native call, as in listCaptureDevices.
			GC.KeepAlive(sink);
		}

		iGameChatSession iWhisperTranscribe.gameChatSession(iGameChatSink sink, in GameChatParams gameChat, IntPtr options)
		{
			// A failing HRESULT throws here, before session is used, so no proxy is made on
			// failure.
			ErrorCodes.throwForHR(m_gameChatSession(m_nativePointer, GameChatSinkMarshal.toNative(sink, false), in gameChat, options, out IntPtr session));
			GC.KeepAlive(sink);
			// attach is true, so the proxy takes over the session's reference; a null pointer
			// gives null.
			return GameChatSessionMarshal.toManaged(session, true);
		}

		void iWhisperTranscribe.audioFileInfo(string path, out long duration, pfnAudioTracks pfn, IntPtr pv)
		{
			// duration is filled by the native call; pfn and pv are passed on as given.
			ErrorCodes.throwForHR(m_audioFileInfo(m_nativePointer, path, out duration, pfn, pv));
		}
	}

	/// <summary>
	/// Marshaling for <see cref="iWhisperTranscribe"/>, native to managed direction only.
	/// </summary>
	internal static class WhisperTranscribeMarshal
	{
		internal static iWhisperTranscribe toManaged(IntPtr nativePointer, bool attach)
		{
			// A null result from loadModel reaches the caller as null rather than as a proxy.
			if (nativePointer == IntPtr.Zero)
				return null;
			return iWhisperTranscribe_proxy.create(nativePointer, attach);
		}

		/// <summary>
		/// The same GUID as the ComInterface attribute on iWhisperTranscribe; the proxy hands it to
		/// RuntimeClass.
		/// </summary>
		internal static readonly Guid s_iid = new Guid("91e0969f-3deb-4df8-9757-07af0eeb7dd8");
	}
}
