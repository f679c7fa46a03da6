/*
 * Lets managed code call a native iRpcClient. toManaged wraps a non-null pointer in
 * iRpcClient_proxy, which resolves the function pointers into delegates once, at construction.
 * Each call is then forwarded with the native object pointer, and a failing status becomes an
 * exception through ErrorCodes.throwForHR. Only objects that already wrap a native pointer can go
 * back to native.
 */
using ComLight;
using ServiceContract;
using System;
using System.Runtime.InteropServices;

namespace WhisperClient
{
	/// <summary>
	/// Wraps a native implementation of <see cref="iRpcClient"/>.
	/// </summary>
	internal sealed class iRpcClient_proxy : RuntimeClass, iRpcClient, IDisposable
	{
		private readonly iRpcClient_native.cancelRequest m_cancelRequest;
		private readonly iRpcClient_native.anonEvaluation m_anonEvaluation;
		private readonly iRpcClient_native.newUser m_newUser;
		private readonly iRpcClient_native.passwordReset m_passwordReset;
		private readonly iRpcClient_native.verifyMail m_verifyMail;

		internal static iRpcClient_proxy create(IntPtr nativePointer, bool attach)
		{
			// Five method slots are requested; the constructor reads entries 3 to 7, one per
			// iRpcClient method in declaration order.
			return new iRpcClient_proxy(nativePointer, readVirtualTable(nativePointer, 5), attach);
		}

		private iRpcClient_proxy(IntPtr nativePointer, IntPtr[] vtbl, bool attach)
			: base(nativePointer, vtbl, attach, RpcClientMarshal.s_iid)
		{
			m_cancelRequest = Marshal.GetDelegateForFunctionPointer<iRpcClient_native.cancelRequest>(vtbl[3]);
			m_anonEvaluation = Marshal.GetDelegateForFunctionPointer<iRpcClient_native.anonEvaluation>(vtbl[4]);
			m_newUser = Marshal.GetDelegateForFunctionPointer<iRpcClient_native.newUser>(vtbl[5]);
			m_passwordReset = Marshal.GetDelegateForFunctionPointer<iRpcClient_native.passwordReset>(vtbl[6]);
			m_verifyMail = Marshal.GetDelegateForFunctionPointer<iRpcClient_native.verifyMail>(vtbl[7]);
		}

		void iRpcClient.cancelRequest()
		{
			// Every forwarding method passes m_nativePointer as the first argument of the native
			// call and hands the returned status to ErrorCodes.throwForHR.
			ErrorCodes.throwForHR(m_cancelRequest(m_nativePointer));
		}

		void iRpcClient.anonEvaluation(in Token machine)
		{
			ErrorCodes.throwForHR(m_anonEvaluation(m_nativePointer, in machine));
		}

		void iRpcClient.newUser(in NewUserRequest messageBody)
		{
			ErrorCodes.throwForHR(m_newUser(m_nativePointer, in messageBody));
		}

		void iRpcClient.passwordReset(in PasswordResetRequest messageBody)
		{
			ErrorCodes.throwForHR(m_passwordReset(m_nativePointer, in messageBody));
		}

		void iRpcClient.verifyMail(in VerifyMailRequest messageBody)
		{
			ErrorCodes.throwForHR(m_verifyMail(m_nativePointer, in messageBody));
		}
	}

	/// <summary>
	/// Marshaling for <see cref="iRpcClient"/>, native to managed direction only.
	/// </summary>
	internal static class RpcClientMarshal
	{
		internal static iRpcClient toManaged(IntPtr nativePointer, bool attach)
		{
			if (nativePointer == IntPtr.Zero)
				return null;
			return iRpcClient_proxy.create(nativePointer, attach);
		}

		internal static IntPtr toNative(iRpcClient obj, bool addRef)
		{
			if (obj == null)
				return IntPtr.Zero;
			// A proxy returns the native pointer it already wraps; plain managed implementations
			// have no native side and throw.
			if (obj is RuntimeClass runtimeClass)
				return runtimeClass.nativePointer;
			throw new NotSupportedException("WhisperClient.iRpcClient doesn't support managed to native marshaling direction");
		}

		internal static readonly Guid s_iid = new Guid("8623f8ea-5b97-4562-83b8-dfd3d026e676");
	}
}
