/*
 * An action as the action editor stores it: steps (ActionObject) played in order by a character's
 * action state, which hands in its running timer every frame. The table keeps the step it is at;
 * a looping step starts again until its isLoop is turned off; when the last step ends the owner's
 * ActingAction becomes None. A timer moved past the current step (ForcePlayNextAction) goes on to
 * the next step without replaying the skipped events.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionObjectTable : ScriptableObject
{
	/// <summary>Whether the actor keeps turning to its target while acting.</summary>
	public bool isLookTarget;
	public List<ActionObject> actionObjects = new List<ActionObject>();

	/// <summary>The step being played; null before the first update.</summary>
	[System.NonSerialized]
	public ActionObject currentActionObj;

	private int currentIndex = -1;
	/// <summary>Timer value at which the current step started.</summary>
	private float currentStartTime;

	/// <summary>
	/// Plays the table on owner for one frame; returns the advanced timer.
	/// </summary>
	public float UpdateActionObject(Character owner, ActionSkillTable.Data skill, float timer)
	{
		float prevLocal;
		if (currentIndex < 0)
		{
			if (actionObjects.Count <= 0)
			{
				owner.ActingAction = Character.ActingActionMode.None;
				return timer;
			}
			BeginStep(owner, 0, timer);
			prevLocal = -1f;
		}
		else if (currentIndex >= actionObjects.Count)
		{
			owner.ActingAction = Character.ActingActionMode.None;
			return timer;
		}
		else
		{
			prevLocal = timer - currentStartTime;
			timer += Singleton<TimeManager>.I.DeltaTime3D;
		}

		while (true)
		{
			float local = timer - currentStartTime;
			FireEvents(owner, skill, prevLocal, Mathf.Min(local, currentActionObj.time));
			if (local < currentActionObj.time)
			{
				break;
			}
			if (currentActionObj.isLoop && prevLocal < currentActionObj.time && currentActionObj.time > 0f)
			{
				// ループ: 同じステップを最初から
				BeginStep(owner, currentIndex, currentStartTime + currentActionObj.time);
				prevLocal = -1f;
				continue;
			}
			float nextStart = currentStartTime + currentActionObj.time;
			if (currentIndex + 1 >= actionObjects.Count)
			{
				currentIndex = actionObjects.Count;
				owner.ActingAction = Character.ActingActionMode.None;
				break;
			}
			BeginStep(owner, currentIndex + 1, nextStart);
			prevLocal = -1f;
		}
		return timer;
	}

	private void BeginStep(Character owner, int index, float startTime)
	{
		currentIndex = index;
		currentStartTime = startTime;
		currentActionObj = actionObjects[index];
		if (!string.IsNullOrEmpty(currentActionObj.animeName))
		{
			owner.currentAnimationName = currentActionObj.animeName;
			owner.PlayAnime(currentActionObj.animeName);
		}
	}

	/// <summary>
	/// Fires the current step's events whose time lies in (from, to].
	/// </summary>
	private void FireEvents(Character owner, ActionSkillTable.Data skill, float from, float to)
	{
		foreach (ActionObject.Event ev in currentActionObj.events)
		{
			if (ev.time > from && ev.time <= to)
			{
				ev.Execute(owner, skill);
			}
		}
	}
}
