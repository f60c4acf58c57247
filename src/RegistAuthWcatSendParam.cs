/*
 * Request body for authwcat: email, password and uniqueId, each starting empty.
 */
using UnityEngine;

public class RegistAuthWcatSendParam{
	public string email = string.Empty;
	public string password = string.Empty;
	public string uniqueId = string.Empty;
}
