/*
 * Exposes a managed iRpcClientEvents implementation to native code as a one-way wrapper. toNative
 * hands ComLight the interface id and a factory that builds one delegate per event method. Each
 * delegate converts native arguments into managed ones before calling the object. Native pointers
 * are never turned back into managed events objects.
 */
using ComLight;
using ComLight.IO;
using System;

namespace WhisperClient
{
	/// <summary>
	/// Marshaling for <see cref="iRpcClientEvents"/>, managed to native direction only.
	/// </summary>
	internal static class RpcClientEventsMarshal
	{
		/// <summary>
		/// Delegates are listed in the same order as the iRpcClientEvents methods. Each returns 0
		/// on success or the thrown exception's HResult, so no managed exception propagates into
		/// the native caller.
		/// </summary>
		private static Delegate[] managedDelegates(iRpcClientEvents obj)
		{
			iRpcClientEvents_native.connected connected = (IntPtr pThis, IntPtr client) =>
			{
				try
				{
					// The native client pointer is wrapped in an iRpcClient_proxy with attach set
					// to false.
					obj.connected(RpcClientMarshal.toManaged(client, false));
					return 0;
				}
				catch (Exception ex)
				{
					return ex.HResult;
				}
			};
			iRpcClientEvents_native.requestFailed requestFailed = (IntPtr pThis, int hr, string message) =>
			{
				try
				{
					obj.requestFailed(hr, message);
					return 0;
				}
				catch (Exception ex)
				{
					return ex.HResult;
				}
			};
			iRpcClientEvents_native.connectionFailed connectionFailed = (IntPtr pThis, int hr, string message) =>
			{
				try
				{
					obj.connectionFailed(hr, message);
					return 0;
				}
				catch (Exception ex)
				{
					return ex.HResult;
				}
			};
			iRpcClientEvents_native.anonEvaluation anonEvaluation = (IntPtr pThis, IntPtr license) =>
			{
				try
				{
					// The native read stream becomes a managed Stream through ComLight's
					// ReadStreamMarshaller.
					obj.anonEvaluation(ReadStreamMarshaller.toManaged(license, false));
					return 0;
				}
				catch (Exception ex)
				{
					return ex.HResult;
				}
			};
			iRpcClientEvents_native.newUser newUser = (IntPtr pThis, in NewUserResponse messageBody) =>
			{
				try
				{
					obj.newUser(in messageBody);
					return 0;
				}
				catch (Exception ex)
				{
					return ex.HResult;
				}
			};
			iRpcClientEvents_native.passwordReset passwordReset = (IntPtr pThis, in PasswordResetResponse messageBody) =>
			{
				try
				{
					obj.passwordReset(in messageBody);
					return 0;
				}
				catch (Exception ex)
				{
					return ex.HResult;
				}
			};
			iRpcClientEvents_native.verifyMail verifyMail = (IntPtr pThis, in VerifyMailResponse messageBody) =>
			{
				try
				{
					obj.verifyMail(in messageBody);
					return 0;
				}
				catch (Exception ex)
				{
					return ex.HResult;
				}
			};
			return new Delegate[] { connected, requestFailed, connectionFailed, anonEvaluation, newUser, passwordReset, verifyMail };
		}

		internal static iRpcClientEvents toManaged(IntPtr nativePointer, bool attach)
		{
			if (nativePointer == IntPtr.Zero)
				return null;
			throw new NotSupportedException("WhisperClient.iRpcClientEvents doesn't support native to managed marshaling direction");
		}

		internal static IntPtr toNative(iRpcClientEvents obj, bool addRef)
		{
			// Copies the static readonly id into a local because the call takes it by ref.
			Guid iid = s_iid;
			return ManagedWrapper.wrapManagedOneWay<iRpcClientEvents>(obj, addRef, s_factory, ref iid);
		}

		internal static readonly Guid s_iid = new Guid("4983506a-a286-4f8b-a196-21e28aafa0ec");

		private static readonly Func<iRpcClientEvents, Delegate[]> s_factory = managedDelegates;
	}
}
