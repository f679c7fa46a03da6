// Stand-in for the ComLight interop library, written from its callers in src/.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ComLight
{
	/// <summary>
	/// Exposes a managed object to native code as a COM object. The native block holds the vtable
	/// pointer, a weak handle to the wrapper, then the vtable: IUnknown, then the delegates.
	/// </summary>
	public static class ManagedWrapper
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate int pfnQueryInterface(IntPtr pThis, ref Guid iid, out IntPtr result);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate uint pfnRefCount(IntPtr pThis);

		private static readonly Guid iidUnknown = new Guid("00000000-0000-0000-c000-000000000046");
		private static readonly pfnQueryInterface s_queryInterface = queryInterface;
		private static readonly pfnRefCount s_addRef = addRef, s_release = release;

		/// <summary>
		/// One wrapper per managed object and interface; it stays alive while the object does,
		/// and while native code holds a reference.
		/// </summary>
		private static class Cache<I> where I : class
		{
			public static readonly ConditionalWeakTable<I, Wrapper> table = new ConditionalWeakTable<I, Wrapper>();
		}

		public static IntPtr wrapManagedOneWay<I>(I obj, bool addRef, Func<I, Delegate[]> factory, ref Guid iid) where I : class
		{
			if (obj == null)
				return IntPtr.Zero;
			Guid id = iid;
			Wrapper wrapper = Cache<I>.table.GetValue(obj, o => new Wrapper(factory(o), id));
			if (addRef)
				wrapper.addRef();
			return wrapper.pointer;
		}

		private static Wrapper wrapper(IntPtr pThis)
			=> (Wrapper)GCHandle.FromIntPtr(Marshal.ReadIntPtr(pThis, IntPtr.Size)).Target;

		private static int queryInterface(IntPtr pThis, ref Guid iid, out IntPtr result)
		{
			Wrapper w = wrapper(pThis);
			if (iid == iidUnknown || iid == w.iid)
			{
				w.addRef();
				result = pThis;
				return 0;
			}
			result = IntPtr.Zero;
			return unchecked((int)0x80004002); // E_NOINTERFACE
		}

		private static uint addRef(IntPtr pThis)
			=> wrapper(pThis).addRef();

		private static uint release(IntPtr pThis)
			=> wrapper(pThis).release();

		private sealed class Wrapper
		{
			public readonly IntPtr pointer;
			public readonly Guid iid;
			private readonly Delegate[] delegates;
			private readonly GCHandle weak;
			private GCHandle strong;
			private uint refCount;

			public Wrapper(Delegate[] delegates, Guid iid)
			{
				this.delegates = delegates;
				this.iid = iid;
				weak = GCHandle.Alloc(this, GCHandleType.Weak);
				int slots = 3 + delegates.Length;
				pointer = Marshal.AllocHGlobal(IntPtr.Size * (2 + slots));
				IntPtr vtbl = pointer + IntPtr.Size * 2;
				Marshal.WriteIntPtr(pointer, vtbl);
				Marshal.WriteIntPtr(pointer, IntPtr.Size, GCHandle.ToIntPtr(weak));
				Marshal.WriteIntPtr(vtbl, 0, Marshal.GetFunctionPointerForDelegate(s_queryInterface));
				Marshal.WriteIntPtr(vtbl, IntPtr.Size, Marshal.GetFunctionPointerForDelegate(s_addRef));
				Marshal.WriteIntPtr(vtbl, IntPtr.Size * 2, Marshal.GetFunctionPointerForDelegate(s_release));
				for (int i = 0; i < delegates.Length; i++)
					Marshal.WriteIntPtr(vtbl, IntPtr.Size * (3 + i), Marshal.GetFunctionPointerForDelegate(delegates[i]));
			}

			public uint addRef()
			{
				lock (this)
				{
					if (refCount++ == 0)
						strong = GCHandle.Alloc(this);
					return refCount;
				}
			}

			public uint release()
			{
				lock (this)
				{
					if (--refCount == 0)
						strong.Free();
					return refCount;
				}
			}

			~Wrapper()
			{
				weak.Free();
				Marshal.FreeHGlobal(pointer);
			}
		}
	}
}
