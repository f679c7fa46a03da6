/*
 * Declares stdcall delegate signatures for two native RPC interfaces: one set for requests the
 * client sends, and one for events reported back. Each delegate takes the native object pointer
 * first and returns an int status. Request and response structs are passed by read-only reference
 * through `in`, and failure messages arrive as null-terminated UTF-16 strings.
 */
using ComLight;
using ServiceContract;
using System;
using System.Runtime.InteropServices;

namespace WhisperClient
{
    /// <summary>
    /// These methods go from the managed side to native code; `cancelRequest` carries no payload
    /// beyond the object pointer.
    /// </summary>
    internal static class iRpcClient_native
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int newUser(nint pThis, in NewUserRequest messageBody);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int passwordReset(nint pThis, in PasswordResetRequest messageBody);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int verifyMail(nint pThis, in VerifyMailRequest messageBody);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int cancelRequest(nint pThis);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int anonEvaluation(nint pThis, in Token machine);
    }

    internal static class iRpcClientEvents_native
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int newUser(nint pThis, in NewUserResponse messageBody);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int passwordReset(nint pThis, in PasswordResetResponse messageBody);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int verifyMail(nint pThis, in VerifyMailResponse messageBody);
        /// <summary>
        /// `client` is a raw native pointer, not a marshalled struct, so the receiver must wrap it
        /// itself.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int connected(nint pThis, nint client);
        /// <summary>
        /// `hr` holds the failing status code, and `message` is marshalled as an LPWStr into a
        /// managed string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int requestFailed(nint pThis, int hr, 
            [MarshalAs(UnmanagedType.LPWStr)] string message);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int connectionFailed(nint pThis, int hr, 
            [MarshalAs(UnmanagedType.LPWStr)] string message);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int anonEvaluation(nint pThis, nint license);
    }
}
