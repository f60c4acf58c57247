/*
 * Secret question change: the request sends type and answer to its static URL, and the response
 * returns an int success.
 */
using UnityEngine;

public class RegisterChangeQuestionModel : BaseModel 
{
	public Param result = new Param();
	public class Param
	{
		public int success;
	}
	
	public class RequestChangeQuestion
	{
		public int secretQuestionType;
		public string secretQuestionAnswer;
		public static string URL = "ajax/regist/changesecretquestion";
	}
}
