using System.Linq;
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
			Assert.True((await client.newUser("bob@example.com")).success);
		}
	}
}
