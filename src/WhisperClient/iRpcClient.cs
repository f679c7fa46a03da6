/*
 * Requests a client sends to the server; replies arrive later through iRpcClientEvents rather than
 * as return values.
 */
using ServiceContract;

namespace WhisperClient;

partial interface iRpcClient
{
	void cancelRequest();
	void anonEvaluation(in Token machine);
	void newUser(in NewUserRequest messageBody);
	void passwordReset(in PasswordResetRequest messageBody);
	void verifyMail(in VerifyMailRequest messageBody);
}
