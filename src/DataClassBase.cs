/*
 * ScriptableObject base that gives derived data assets a public DATA_VERSION field.
 */
using UnityEngine;

public class DataClassBase : ScriptableObject
{
	public int DATA_VERSION;
}
