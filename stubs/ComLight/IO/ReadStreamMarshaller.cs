// Stand-in for the ComLight interop library, written from its callers in src/.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ComLight.IO
{
	/// <summary>
	/// A native read-stream is a COM object whose vtable holds IUnknown's three slots, then
	/// <c>HRESULT read(void* buffer, int count, int* bytesRead)</c>, where 0 bytes read means the
	/// end of the stream.
	/// </summary>
	public static class ReadStreamMarshaller
	{
		public static Stream toManaged(IntPtr nativePointer, bool attach)
		{
			if (nativePointer == IntPtr.Zero)
				return null;
			return new NativeReadStream(nativePointer, attach);
		}

		private sealed class NativeReadStream : Stream
		{
			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			private unsafe delegate int pfnRead(IntPtr pThis, byte* buffer, int count, out int bytesRead);

			private readonly Proxy proxy;
			private readonly pfnRead m_read;

			public NativeReadStream(IntPtr nativePointer, bool attach)
			{
				proxy = new Proxy(nativePointer, attach, out IntPtr[] vtbl);
				m_read = Marshal.GetDelegateForFunctionPointer<pfnRead>(vtbl[3]);
			}

			public override unsafe int Read(byte[] buffer, int offset, int count)
			{
				fixed (byte* ptr = buffer)
				{
					ErrorCodes.throwForHR(m_read(proxy.nativePointer, ptr + offset, count, out int bytesRead));
					return bytesRead;
				}
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
					proxy.Dispose();
				base.Dispose(disposing);
			}

			public override bool CanRead => true;
			public override bool CanSeek => false;
			public override bool CanWrite => false;
			public override long Length => throw new NotSupportedException();
			public override long Position
			{
				get => throw new NotSupportedException();
				set => throw new NotSupportedException();
			}
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
			public override void SetLength(long value) => throw new NotSupportedException();
			public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
		}

		private sealed class Proxy : RuntimeClass
		{
			public Proxy(IntPtr nativePointer, bool attach, out IntPtr[] vtbl)
				: base(nativePointer, vtbl = readVirtualTable(nativePointer, 1), attach, Guid.Empty)
			{
			}
		}
	}
}
