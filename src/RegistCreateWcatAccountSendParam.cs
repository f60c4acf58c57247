/*
 * Request body for createwcataccount: a secretQuestionType int plus email, passwords and answer
 * strings starting empty.
 */
using UnityEngine;

public class RegistCreateWcatAccountSendParam
{
	public int secretQuestionType;
	public string email = string.Empty;
	public string password = string.Empty;
	public string confirmPassword = string.Empty;
	public string secretQuestionAnswer = string.Empty;
}
