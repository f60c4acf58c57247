/*
 * The ordered actions of a stage (StageData.orderingActionTable): each stage action
 * (StageData.Action) is a list of executers run in turn. Only the types are used by src.
 */
using System;
using UnityEngine;

public class OrderingActionTable : ScriptableObject
{
	[Serializable]
	public class Executer
	{
	}
}
