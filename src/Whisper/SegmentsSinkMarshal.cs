using ComLight;
using System;
using System.Runtime.InteropServices;

namespace Whisper
{
	internal static class iSegmentsSink_native
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int newSegments(nint pThis, nint segments, int count);
	}

	/// <summary>
	/// Marshaling for <see cref="iSegmentsSink"/>, managed to native direction only.
	/// </summary>
	internal static class SegmentsSinkMarshal
	{
		/// <summary>
		/// Exceptions become HRESULTs, as they must not unwind into native code.
		/// </summary>
		private static Delegate[] managedDelegates(iSegmentsSink obj)
		{
			iSegmentsSink_native.newSegments newSegments = (IntPtr pThis, IntPtr segments, int count) =>
			{
				try
				{
					obj.newSegments(segments, count);
					return 0;
				}
				catch (Exception ex)
				{
					return ex.HResult;
				}
			};
			return new Delegate[] { newSegments };
		}

		internal static IntPtr toNative(iSegmentsSink obj, bool addRef)
		{
			Guid iid = s_iid;
			return ManagedWrapper.wrapManagedOneWay<iSegmentsSink>(obj, addRef, s_factory, ref iid);
		}

		internal static readonly Guid s_iid = new Guid("f041afa2-9597-4621-9f9e-f58c97ef6d16");

		private static readonly Func<iSegmentsSink, Delegate[]> s_factory = managedDelegates;
	}
}
