// Stand-in for the ComLight interop library, written from its callers in src/.
using System.Runtime.InteropServices;

namespace ComLight
{
	public static class ErrorCodes
	{
		/// <summary>
		/// Throws the exception of a failing (negative) HRESULT; success codes return.
		/// </summary>
		public static void throwForHR(int hr)
		{
			if (hr < 0)
				Marshal.ThrowExceptionForHR(hr);
		}
	}
}
