using ComLight;
using System;

namespace Whisper
{
	/// <summary>
	/// Wraps a native <see cref="iGameChatSession"/>; it has no methods of its own, and disposing
	/// releases it.
	/// </summary>
	internal sealed class iGameChatSession_proxy : RuntimeClass, iGameChatSession
	{
		internal iGameChatSession_proxy(IntPtr nativePointer, bool attach)
			: base(nativePointer, readVirtualTable(nativePointer, 0), attach, GameChatSessionMarshal.s_iid)
		{
		}
	}

	/// <summary>
	/// Marshaling for <see cref="iGameChatSession"/>, native to managed direction only.
	/// </summary>
	internal static class GameChatSessionMarshal
	{
		internal static iGameChatSession toManaged(IntPtr nativePointer, bool attach)
		{
			if (nativePointer == IntPtr.Zero)
				return null;
			return new iGameChatSession_proxy(nativePointer, attach);
		}

		internal static readonly Guid s_iid = new Guid("36c9fdaa-48c1-4413-88ef-6bacc7f58c0d");
	}
}
