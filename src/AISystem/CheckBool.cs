/*
 * A flag test with three answers: Ignore passes whatever the flag is, True needs it set, False
 * needs it unset.
 */
namespace AISystem.Action
{
	public enum CheckBool
	{
		Ignore,
		True,
		False,
	}
}
