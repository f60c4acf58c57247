/*
 * Wraps int, uint, long and ulong values in serializable reference types, so one number can be
 * shared by reference or stored in serialized data.
 */
using UnityEngine;
using System;

[Serializable]
public class sInt
{
	public sInt ()                      { }
    public sInt (int _n)                { n = _n; }

	public int n;
}
[Serializable]
public class uInt
{
	public uInt ()						{ }
    public uInt (uint _n)                { n = _n; }
	
	public uint n;
}

[Serializable]
public class sLong
{
	public sLong ()						{ }
    public sLong (long _n)              { n = _n; }

	public long n;
}
[Serializable]
public class uLong
{
	public uLong ()						{ }
    public uLong (ulong _n)              { n = _n; }
	
	public ulong n;
}
