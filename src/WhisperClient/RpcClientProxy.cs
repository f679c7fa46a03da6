using ComLight;
using ServiceContract;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace WhisperClient
{
	/// <summary>
	/// High level interface for talking with the server.
	/// </summary>
	public sealed class RpcClientProxy
		: iRpcClientEvents
	{
		/// <summary>
		/// Create a new proxy.
		/// </summary>
		private RpcClientProxy()
		{
			tcsConnect = new TaskCompletionSource<RpcClientProxy>();
		}

		/// <summary>
		/// Mark a request as finished success.
		/// </summary>
		void iRpcClientEvents.newUser(in NewUserResponse resp)
		{
			completeRequest(in resp);
		}

		/// <summary>
		/// Mark a request as finished success.
		/// </summary>
		void iRpcClientEvents.passwordReset(in PasswordResetResponse resp)
		{
			completeRequest(in resp);
		}

		/// <summary>
		/// Mark a request as finished success.
		/// </summary>
		void iRpcClientEvents.verifyMail(in VerifyMailResponse resp)
		{
			completeRequest(in resp);
		}

		/// <summary>
		/// Create a new user.
		/// </summary>
		public Task<NewUserResponse> newUser(string mail)
		{
			// client is set only by the connected callback, so call this only after connect's task
			// completes.
			var ses = client;
			var msg = new NewUserRequest { mail = mail };
			// Register the pending request before sending, so a reply arriving during the native
			// call finds it; otherwise completeRequest would throw. A send that throws frees it.
			var task = createRequest<NewUserResponse>();
			try
			{
				ses.newUser(in msg);
			}
			catch
			{
				Interlocked.Exchange(ref pending, null);
				throw;
			}
			return task;
		}

		/// <summary>
		/// Reset a password.
		/// </summary>
		public Task<PasswordResetResponse> passwordReset(string mail, Token token, string password)
		{
			var ses = client;
			var msg = new PasswordResetRequest
			{
				mail = mail,
				token = token,
				password = password,
			};
			var task = createRequest<PasswordResetResponse>();
			try
			{
				ses.passwordReset(in msg);
			}
			catch
			{
				Interlocked.Exchange(ref pending, null);
				throw;
			}
			return task;
		}

		/// <summary>
		/// Verify an e-mail address.
		/// </summary>
		public Task<VerifyMailResponse> verifyMail(string mail, Token token)
		{
			var ses = client;
			var msg = new VerifyMailRequest
			{
				mail = mail,
				token = token,
			};
			var task = createRequest<VerifyMailResponse>();
			try
			{
				ses.verifyMail(in msg);
			}
			catch
			{
				Interlocked.Exchange(ref pending, null);
				throw;
			}
			return task;
		}

		/// <summary>
		/// Interpret a HResult.
		/// </summary>
		private static Exception makeException(int hr, string message)
		{
			// A message from the server keeps the HRESULT but replaces the system text.
			if (message != null)
				return new COMException(message, hr);

			// GetExceptionForHR gives null for success codes (hr >= 0), hence the fallback.
			return Marshal.GetExceptionForHR(hr) ?? new ApplicationException();
		}

		/// <summary>
		/// Actual connection established.
		/// </summary>
		void iRpcClientEvents.connected(iRpcClient client)
		{
			this.client = client;

			// Swapping the field to null makes completion one-shot; connectionFailed checks the
			// same field to tell a failed connect from a failed request.
			var tcs = Interlocked.Exchange(ref tcsConnect, null);
			tcs.SetResult(this);
		}

		/// <summary>
		/// Mark a request as finished failure.
		/// </summary>
		void iRpcClientEvents.requestFailed(int hr, string message)
		{
			// A failure arriving with nothing pending is dropped.
			var req = Interlocked.Exchange(ref pending, null);
			if (req != null)
				req.failed(hr, message);
		}

		/// <summary>
		/// Mark a connect request as finished failure.
		/// </summary>
		void iRpcClientEvents.connectionFailed(int hr, string message)
		{
			var exc = makeException(hr, message);

			// While the connect task is still pending the failure belongs to it; after connecting,
			// it fails the in-flight request instead.
			var tcs = Interlocked.Exchange(ref tcsConnect, null);
			if (tcs != null)
			{
				tcs.SetException(exc);
				return;
			}

			var req = Interlocked.Exchange(ref pending, null);
			if (req != null)
			{
				req.failed(hr, message);
				return;
			}
		}

		/// <summary>
		/// Mark an anonymous evaluation request as finished success.
		/// </summary>
		void iRpcClientEvents.anonEvaluation(Stream license)
		{
			byte[] bytes;
			// Copy the whole licence into memory inside the callback, so the task result never
			// reads the native stream after the callback returns.
			using (var stm = new MemoryStream())
			{
				license.CopyTo(stm);
				bytes = stm.ToArray();
			}

			completeRequest(in bytes);
		}

		/// <summary>
		/// An anonymous evaluation.
		/// </summary>
		public Task<byte[]> anonEvaluation(in Token machine)
		{
			var ses = client;
			var task = createRequest<byte[]>();
			ses.anonEvaluation(in machine);
			return task;
		}

		/// <summary>
		/// Technically <see cref="Interlocked"/> isn't necessary, because this is a WPF app, and all work
		/// is posted back to the main thread - which awaits the tasks. So they'll definitely run serially.
		/// Regardless, I'd still rather use it, in case anyone decides to call responses on random message pump threads,
		/// which is perfectly legal.
		/// </summary>
		void completeRequest<T>(in T obj)
		{
			// The cast requires the pending request's type to match the response type; with
			// nothing pending this throws, and the exception's HResult goes back to native code.
			var req = (PendingRequest<T>)Interlocked.Exchange(ref pending, null);
			if (req == null)
				throw new ApplicationException();

			req.setResult(in obj);
		}

		/// <summary>
		/// Interlocked state machine :(
		/// </summary>
		Task<T> createRequest<T>()
		{
			var req = new PendingRequest<T>();
			// Only one request may be in flight: the slot is claimed only when empty, and freed
			// when completed or failed.
			var prev = Interlocked.CompareExchange(ref pending, req, null);
			if (prev != null)
				throw new InvalidOperationException("Another request is in flight");

			return req.task;
		}

		/// <summary>
		/// Connect to the server.
		/// </summary>
		public static Task<RpcClientProxy> connect(Whisper.iWhisperFactory factory, string host, int timeout)
		{
			var ses = new RpcClientProxy();
			// Take the task before connecting, because the connected callback sets tcsConnect to
			// null.
			var task = ses.tcsConnect.Task;
			// true asks for an extra reference on the wrapper handed to connectToServer.
			var ptr = RpcClientEventsMarshal.toNative(ses, true);
			factory.connectToServer(host, ptr, timeout);
			return task;
		}

		private iRpcClient client;
		private TaskCompletionSource<RpcClientProxy> tcsConnect;
		/// <summary>
		/// Null when idle; otherwise the single request awaiting a reply.
		/// </summary>
		private iPendingRequest pending;

		/// <summary>
		/// A request object, either a connect(implicit TCS) or a general request.
		/// </summary>
		private interface iPendingRequest
		{
			void failed(int hr, string message);
		}

		/// <summary>
		/// A pending request.
		/// </summary>
		/// <typeparam name="T">Return type.</typeparam>
		private sealed class PendingRequest<T>
			: iPendingRequest
		{
			public Task<T> task => tcs.Task;

			void iPendingRequest.failed(int hr, string message)
			{
				// Uses the same rules as connect failures to build the exception.
				tcs.SetException(makeException(hr, message));
			}

			public void setResult(in T res)
			{
				tcs.SetResult(res);
			}

			private readonly TaskCompletionSource<T> tcs = new TaskCompletionSource<T>();
		}
	}
}
