using ServiceContract;
using System.IO;

namespace WhisperClient;

/// <summary>
/// Member order matches the delegate array built in RpcClientEventsMarshal.managedDelegates.
/// </summary>
interface iRpcClientEvents
{
	void connected(iRpcClient client);
	void requestFailed(int hr, string message);
	void connectionFailed(int hr, string message);
	void anonEvaluation(Stream license);
	void newUser(in NewUserResponse resp);
	void passwordReset(in PasswordResetResponse resp);
	void verifyMail(in VerifyMailResponse resp);
}
