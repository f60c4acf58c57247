/*
 * How a condition compares a float with its value.
 */
namespace AISystem
{
	public enum FloatComparer
	{
		Greater,
		Less,
		GreaterEqual,
		LessEqual,
	}
}
