/*
 * One step of an action (ActionObjectTable): an animation played for time seconds, looping while
 * isLoop is on, and the events fired at their times within it. An event with a hit index makes a
 * hit box of the owner's current attack (its table row hitId); otherwise it sends functionName to
 * the owner with its arguments (one argument as it is, several as object[], as the owner's
 * event methods such as Shoot(object[]) take them).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ActionObject
{
	[Serializable]
	public class Event
	{
		/// <summary>Seconds from the start of the step.</summary>
		public float time;
		public string functionName = string.Empty;
		public object[] args;

		/// <summary>Row of the owner's current attack to hit with; -1 for none.</summary>
		public int hitId = -1;
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		/// <summary>Node of the owner the hit box follows; empty for the owner itself.</summary>
		public string nodeName = string.Empty;
		public float lifeTime = 0.1f;

		public void Execute(Character owner, ActionSkillTable.Data skill)
		{
			if (hitId >= 0)
			{
				if (owner.currentAttack == null || hitId >= owner.currentAttack.hitDatas.Count)
				{
					return;
				}
				AttackCollision ac = AttackCollision.CreateAttackBoxCollision(owner, owner.gameObject, owner.currentAttack, hitId, center, size, nodeName, lifeTime);
				ac.skillId = (skill != null) ? skill.skillId : -1;
				return;
			}
			if (string.IsNullOrEmpty(functionName))
			{
				return;
			}
			object value = null;
			if (args != null && args.Length == 1)
			{
				value = args[0];
			}
			else if (args != null && args.Length > 1)
			{
				value = args;
			}
			owner.gameObject.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	public string animeName = string.Empty;
	public float time;
	public bool isLoop;
	public List<Event> events = new List<Event>();
}
