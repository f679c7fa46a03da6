using ComLight;

namespace Whisper
{
	/// <summary>
	/// Receives the list of capture devices: resize first, then each item.
	/// </summary>
	[ComInterface("290810ce-e82f-437d-934c-f0de414061ce", Exports.callback)]
	public interface iCaptureDeviceSink
	{
		void resize(int count);
		void setItem(int idx, in CaptureDevice dev);
	}
}
