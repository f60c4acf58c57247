/*
 * Request body for authgoogle: account, accountKey, password and uniqueId, each starting empty.
 */
using UnityEngine;

public class RegistAuthGoolgeSendParam
{
	public string account = string.Empty;
	public string accountKey = string.Empty;
	public string password = string.Empty;
	public string uniqueId = string.Empty;
}
