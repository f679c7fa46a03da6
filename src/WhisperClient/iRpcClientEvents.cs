/*
 * Callbacks the native client invokes: the connection outcome, a request failure with HRESULT and
 * message, and one success reply per request kind.
 */
using ComLight;
using ServiceContract;
using System.IO;

namespace WhisperClient;

partial interface iRpcClientEvents
{
	void connected(iRpcClient client);
	void requestFailed(int hr, string message);
	void connectionFailed(int hr, string message);
	void anonEvaluation([ReadStream] Stream license);
	void newUser(in NewUserResponse resp);
	void passwordReset(in PasswordResetResponse resp);
	void verifyMail(in VerifyMailResponse resp);
}
