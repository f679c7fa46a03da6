/*
 * Defines the message structs that cross between the RPC client and native code. Requests carry a
 * mail address and, for verification and password reset, a token and a password. Responses carry
 * either a success flag with status text or a token. Strings marshal as UTF-16 pointers, and the
 * two partial COM interfaces are marked for marshalling toward managed and toward native code
 * respectively.
 */
using ComLight;
using ServiceContract;
using System;
using System.Runtime.InteropServices;

namespace WhisperClient
{
    public struct NewUserRequest
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string mail;
    }

    public struct VerifyMailRequest
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string mail;
        public ServiceContract.Token token;
    }

    public struct PasswordResetRequest
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string mail;
        public ServiceContract.Token token;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string password;
    }

    [ComInterface("8623f8ea-5b97-4562-83b8-dfd3d026e676", eMarshalDirection.ToManaged)]
    public partial interface iRpcClient: IDisposable
    {
    }

    public struct NewUserResponse
    {
        /// <summary>
        /// U1 marshals the bool as a single byte rather than the default four-byte Win32 BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool success;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string statusMessage;
    }
    public struct VerifyMailResponse
    {
        public ServiceContract.Token token;
    }

    public struct PasswordResetResponse
    {
        public ServiceContract.Token token;
    }

    [ComInterface("4983506a-a286-4f8b-a196-21e28aafa0ec", eMarshalDirection.ToNative)]
    public partial interface iRpcClientEvents
    {
    }
}
