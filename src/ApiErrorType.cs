/*
 * The error code of an answer or asset load that means success.
 */
public static class ApiErrorType
{
	public const App.Network.Error OK = App.Network.Error.None;
}
