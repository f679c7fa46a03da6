using ComLight;
using System;

namespace Whisper
{
	/// <summary>
	/// Entry point of the native engine, made by <see cref="Exports.createFactory()"/>.
	/// </summary>
	[ComInterface("0ae75712-2783-473e-affe-7c34f31f66d4", Exports.impl)]
	public interface iWhisperFactory
	{
		/// <summary>
		/// events is a native WhisperClient.iRpcClientEvents object; the outcome arrives through it.
		/// </summary>
		void connectToServer(string host, IntPtr events, int timeout);
		iWhisperTranscribe loadModel(string path);
	}
}
