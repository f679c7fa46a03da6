// Stand-in for the ComLight interop library, written from its callers in src/.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ComLight
{
	/// <summary>
	/// Base of the proxies that wrap a native COM object: its first pointer-sized field points
	/// at a vtable whose first three slots are IUnknown's QueryInterface, AddRef and Release.
	/// </summary>
	public abstract class RuntimeClass : IDisposable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate uint pfnRefCount(IntPtr pThis);

		protected readonly IntPtr m_nativePointer;
		private readonly pfnRefCount m_release;
		private int m_released;

		public IntPtr nativePointer => m_nativePointer;

		/// <summary>
		/// attach takes over the reference the caller holds; otherwise a new one is added.
		/// </summary>
		protected RuntimeClass(IntPtr nativePointer, IntPtr[] vtbl, bool attach, Guid iid)
		{
			m_nativePointer = nativePointer;
			m_release = Marshal.GetDelegateForFunctionPointer<pfnRefCount>(vtbl[2]);
			if (!attach)
				Marshal.GetDelegateForFunctionPointer<pfnRefCount>(vtbl[1])(nativePointer);
		}

		/// <summary>
		/// Copies the IUnknown slots and then methodsCount methods of the object's vtable.
		/// </summary>
		protected static IntPtr[] readVirtualTable(IntPtr nativePointer, int methodsCount)
		{
			IntPtr vtbl = Marshal.ReadIntPtr(nativePointer);
			var result = new IntPtr[3 + methodsCount];
			Marshal.Copy(vtbl, result, 0, result.Length);
			return result;
		}

		/// <summary>
		/// Releases the native reference once; later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (Interlocked.Exchange(ref m_released, 1) == 0)
				m_release(m_nativePointer);
		}
	}
}
