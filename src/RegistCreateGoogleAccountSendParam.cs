/*
 * Request body for creategoogleaccount: account, accountKey and password, starting empty.
 */
using UnityEngine;

public class RegistCreateGoogleAccountSendParam
{
	public string account = string.Empty;
	public string accountKey = string.Empty;
	public string password = string.Empty;
}
