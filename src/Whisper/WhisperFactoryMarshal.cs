using ComLight;
using System;
using System.Runtime.InteropServices;

namespace Whisper
{
	/// <summary>
	/// StdCall vtable signatures for iWhisperFactory.
	/// </summary>
	internal static class iWhisperFactory_native
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int connectToServer(nint pThis, [MarshalAs(UnmanagedType.LPWStr)] string host, nint events, int timeout);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int loadModel(nint pThis, [MarshalAs(UnmanagedType.LPWStr)] string path, out nint result);
	}

	/// <summary>
	/// Wraps a native implementation of <see cref="iWhisperFactory"/>.
	/// </summary>
	internal sealed class iWhisperFactory_proxy : RuntimeClass, iWhisperFactory
	{
		private readonly iWhisperFactory_native.connectToServer m_connectToServer;
		private readonly iWhisperFactory_native.loadModel m_loadModel;

		internal static iWhisperFactory_proxy create(IntPtr nativePointer, bool attach)
		{
			return new iWhisperFactory_proxy(nativePointer, readVirtualTable(nativePointer, 2), attach);
		}

		private iWhisperFactory_proxy(IntPtr nativePointer, IntPtr[] vtbl, bool attach)
			: base(nativePointer, vtbl, attach, WhisperFactoryMarshal.s_iid)
		{
			m_connectToServer = Marshal.GetDelegateForFunctionPointer<iWhisperFactory_native.connectToServer>(vtbl[3]);
			m_loadModel = Marshal.GetDelegateForFunctionPointer<iWhisperFactory_native.loadModel>(vtbl[4]);
		}

		void iWhisperFactory.connectToServer(string host, IntPtr events, int timeout)
		{
			ErrorCodes.throwForHR(m_connectToServer(m_nativePointer, host, events, timeout));
		}

		iWhisperTranscribe iWhisperFactory.loadModel(string path)
		{
			ErrorCodes.throwForHR(m_loadModel(m_nativePointer, path, out IntPtr result));
			// The new model comes with a reference that the proxy takes over.
			return WhisperTranscribeMarshal.toManaged(result, true);
		}
	}

	/// <summary>
	/// Marshaling for <see cref="iWhisperFactory"/>, native to managed direction only; also the
	/// custom marshaler of <see cref="Exports.createFactory()"/>.
	/// </summary>
	internal sealed class WhisperFactoryMarshal : ICustomMarshaler
	{
		private static readonly WhisperFactoryMarshal instance = new WhisperFactoryMarshal();

		public static ICustomMarshaler GetInstance(string cookie)
			=> instance;

		/// <summary>
		/// The created factory comes with a reference that the proxy takes over.
		/// </summary>
		object ICustomMarshaler.MarshalNativeToManaged(IntPtr pNativeData)
			=> toManaged(pNativeData, true);

		IntPtr ICustomMarshaler.MarshalManagedToNative(object managedObj)
			=> throw new NotSupportedException("Whisper.iWhisperFactory doesn't support managed to native marshaling direction");

		void ICustomMarshaler.CleanUpNativeData(IntPtr pNativeData)
		{
		}

		void ICustomMarshaler.CleanUpManagedData(object managedObj)
		{
		}

		int ICustomMarshaler.GetNativeDataSize()
			=> IntPtr.Size;

		internal static iWhisperFactory toManaged(IntPtr nativePointer, bool attach)
		{
			if (nativePointer == IntPtr.Zero)
				return null;
			return iWhisperFactory_proxy.create(nativePointer, attach);
		}

		internal static readonly Guid s_iid = new Guid("0ae75712-2783-473e-affe-7c34f31f66d4");
	}
}
