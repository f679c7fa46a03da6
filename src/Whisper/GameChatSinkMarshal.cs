using ComLight;
using System;

namespace Whisper
{
	/// <summary>
	/// Marshaling for <see cref="iGameChatSink"/>, managed to native direction only.
	/// </summary>
	internal static class GameChatSinkMarshal
	{
		/// <summary>
		/// The interface has no methods, so the native object has only IUnknown's.
		/// </summary>
		private static Delegate[] managedDelegates(iGameChatSink obj)
			=> Array.Empty<Delegate>();

		internal static IntPtr toNative(iGameChatSink obj, bool addRef)
		{
			Guid iid = s_iid;
			return ManagedWrapper.wrapManagedOneWay<iGameChatSink>(obj, addRef, s_factory, ref iid);
		}

		internal static readonly Guid s_iid = new Guid("bcb9e077-248c-44db-9162-cca5fe48a7d8");

		private static readonly Func<iGameChatSink, Delegate[]> s_factory = managedDelegates;
	}
}
