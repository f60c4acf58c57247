/*
 * How a condition compares an int with its value.
 */
namespace AISystem
{
	public enum IntComparer
	{
		Equal,
		NotEqual,
		Greater,
		Less,
	}
}
