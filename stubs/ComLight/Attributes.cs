// Stand-in for the ComLight interop library, written from its callers in src/.
using System;

namespace ComLight
{
	/// <summary>
	/// ToManaged: implemented natively, called from managed code. ToNative: implemented in managed
	/// code, called natively.
	/// </summary>
	public enum eMarshalDirection : byte
	{
		ToManaged,
		ToNative,
		eMethods = ToManaged,
		eCallbacks = ToNative,
	}

	[AttributeUsage(AttributeTargets.Interface, Inherited = false)]
	public sealed class ComInterfaceAttribute : Attribute
	{
		public readonly Guid iid;
		public readonly eMarshalDirection marshalDirection;

		public ComInterfaceAttribute(string iid, eMarshalDirection marshalDirection)
		{
			this.iid = new Guid(iid);
			this.marshalDirection = marshalDirection;
		}
	}

	/// <summary>
	/// Marks a Stream parameter that arrives as a native read-stream object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	public sealed class ReadStreamAttribute : Attribute
	{
	}
}
