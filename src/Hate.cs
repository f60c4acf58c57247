/*
 * How much an enemy hates one other object. Accumulation only grows (damage taken from it);
 * Volatilization fades with time (Character.UpdateHate). The hate is their sum.
 */
public class Hate
{
	public float Accumulation { get; set; }
	public float Volatilization { get; set; }

	public float GetValue()
	{
		return Accumulation + Volatilization;
	}
}
