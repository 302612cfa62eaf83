/*
 * UnityErrorModel adds nothing to BaseModel. ErrorCatchModel holds a condition string and a stack
 * trace passed to its constructor, both settable later.
 */
using UnityEngine;

public class UnityErrorModel : BaseModel<UnityErrorModel>
{

}

public class ErrorCatchModel
{
	private string m_condition;
	private string m_StackTrace;

	public ErrorCatchModel(string condition, string stackTrace)
	{
		Condition = condition;
		StackTrace = stackTrace;
	}

	public string Condition
	{
		get{ return m_condition; }
		set{ m_condition = value; }
	}

	public string StackTrace
	{
		get{ return m_StackTrace; }
		set{ m_StackTrace = value; }
	}
}
