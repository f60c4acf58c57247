/// <summary>
/// A value (v) with a second value that goes with it (i, e.g. its index in a list).
/// </summary>
public class mh<T1, T2>
{
	public T1 v;

	public T2 i;

	public mh(T1 v, T2 i)
	{
		this.v = v;
		this.i = i;
	}
}
