/*
 * Drives RpcClientProxy over a connection from Exports.createFactory to "localhost" with a timeout
 * of 1000. The account requests get answers, while the evaluation request and an empty host end in
 * COMException. A failed request doesn't block the next one on the same proxy. The last test uses
 * reflection to swap the proxy's private client field for a connection whose every send throws,
 * then restores it.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ServiceContract;
using WhisperClient;
using Xunit;

namespace Whisper.Tests
{
	public class RpcClientProxyTests
	{
		static Task<RpcClientProxy> connect(string host)
			=> RpcClientProxy.connect(Exports.createFactory(), host, 1000);

		[Fact]
		public async Task accountRequestsAreAnswered()
		{
			RpcClientProxy client = await connect("localhost");
			NewUserResponse user = await client.newUser("ann@example.com");
			Assert.True(user.success);
			Assert.Contains("ann@example.com", user.statusMessage);

			// Bytes 1 to 32 make every position distinct, so the token in each reply must match
			// the one sent byte for byte.
			var token = new Token(Enumerable.Range(1, 32).Select(i => (byte)i).ToArray());
			Assert.Equal(token, (await client.verifyMail("ann@example.com", token)).token);
			Assert.Equal(token, (await client.passwordReset("ann@example.com", token, "secret")).token);
		}

		[Fact]
		public async Task licenceIsRefused()
		{
			RpcClientProxy client = await connect("localhost");
			var ex = await Assert.ThrowsAsync<COMException>(() => client.anonEvaluation(new Token()));
			Assert.Contains("grants no licence", ex.Message);
		}

		[Fact]
		public async Task emptyHostFailsConnect()
		{
			await Assert.ThrowsAsync<COMException>(() => connect(""));
		}

		[Fact]
		public async Task failedRequestLeavesRoomForTheNext()
		{
			RpcClientProxy client = await connect("localhost");
			var ex = await Assert.ThrowsAsync<COMException>(() => client.newUser(""));
			Assert.Contains("mail address is empty", ex.Message);
			// A second request after the failure must succeed, so the failed one can't have left
			// the proxy stuck waiting.
			Assert.True((await client.newUser("bob@example.com")).success);
		}

		[Fact]
		public async Task failedSendLeavesRoomForTheNext()
		{
			RpcClientProxy client = await connect("localhost");
			// The field is looked up by its name, client; if it is renamed, GetField returns null
			// and this test fails before any request is made.
			FieldInfo field = typeof(RpcClientProxy).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance);
			object connected = field.GetValue(client);
			field.SetValue(client, new UnreachableServer());
			var token = new Token();
			await Assert.ThrowsAsync<COMException>(() => client.newUser("ann@example.com"));
			await Assert.ThrowsAsync<COMException>(() => client.verifyMail("ann@example.com", token));
			await Assert.ThrowsAsync<COMException>(() => client.passwordReset("ann@example.com", token, "secret"));
			// Restoring the connected client before the last request shows that three failed sends
			// in a row left the proxy usable.
			field.SetValue(client, connected);
			Assert.True((await client.newUser("bob@example.com")).success);
		}

		/// <summary>
		/// A connection whose every send fails, as when the server can't be reached.
		/// </summary>
		sealed class UnreachableServer : iRpcClient
		{
			/// <summary>
			/// Every send method throws a COMException carrying an HRESULT, while cancelRequest and
			/// Dispose do nothing.
			/// </summary>
			static void fail() => throw new COMException("The server is unreachable", unchecked((int)0x800706BA));
			public void cancelRequest() { }
			public void anonEvaluation(in Token machine) => fail();
			public void newUser(in NewUserRequest messageBody) => fail();
			public void passwordReset(in PasswordResetRequest messageBody) => fail();
			public void verifyMail(in VerifyMailRequest messageBody) => fail();
			public void Dispose() { }
		}
	}
}
