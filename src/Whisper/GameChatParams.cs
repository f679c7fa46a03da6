using System.Runtime.InteropServices;

namespace Whisper
{
	public struct GameChatParams
	{
		/// <summary>
		/// <see cref="CaptureDevice.endpoint"/> of the device to listen to.
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string endpoint;
	}
}
