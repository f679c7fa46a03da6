using ComLight;
using System;
using System.Runtime.InteropServices;

namespace Whisper
{
	internal static class iCaptureDeviceSink_native
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int resize(nint pThis, int count);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int setItem(nint pThis, int idx, in CaptureDevice dev);
	}

	/// <summary>
	/// Marshaling for <see cref="iCaptureDeviceSink"/>, managed to native direction only.
	/// </summary>
	internal static class CaptureDeviceSinkMarshal
	{
		/// <summary>
		/// Exceptions become HRESULTs, as they must not unwind into native code.
		/// </summary>
		private static Delegate[] managedDelegates(iCaptureDeviceSink obj)
		{
			iCaptureDeviceSink_native.resize resize = (IntPtr pThis, int count) =>
			{
				try
				{
					obj.resize(count);
					return 0;
				}
				catch (Exception ex)
				{
					return ex.HResult;
				}
			};
			iCaptureDeviceSink_native.setItem setItem = (IntPtr pThis, int idx, in CaptureDevice dev) =>
			{
				try
				{
					obj.setItem(idx, in dev);
					return 0;
				}
				catch (Exception ex)
				{
					return ex.HResult;
				}
			};
			// Array order is the native vtable order, iCaptureDeviceSink's member order.
			return new Delegate[] { resize, setItem };
		}

		internal static IntPtr toNative(iCaptureDeviceSink obj, bool addRef)
		{
			Guid iid = s_iid;
			return ManagedWrapper.wrapManagedOneWay<iCaptureDeviceSink>(obj, addRef, s_factory, ref iid);
		}

		internal static readonly Guid s_iid = new Guid("290810ce-e82f-437d-934c-f0de414061ce");

		private static readonly Func<iCaptureDeviceSink, Delegate[]> s_factory = managedDelegates;
	}
}
