/*
 * One capture device as native code reports it, with both strings as wide-character pointers.
 */
using System.Runtime.InteropServices;

namespace Whisper
{
	public struct CaptureDevice
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string displayName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string endpoint;
	}
}
