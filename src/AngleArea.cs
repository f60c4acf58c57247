/*
 * A fan-shaped area on the ground around its object: radius from its centre and degree of arc
 * around its forward axis (360 for a full circle). It finds the characters and targetable stage
 * objects standing inside it, for sensors and area attacks. The fan is drawn by its renderer's
 * material (_Angle); a growing circle and the fade-out are driven by iTween through the On*
 * callbacks below.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AngleArea : AreaBase
{
	/// <summary>Whose area it is (FilterOwner leaves it out).</summary>
	public StageObject owner;
	public Color color = Color.white;
	public float degree = 360f;
	public float radius = 1f;
	/// <summary>The radius a growing circle reaches (or the arc of a timed fan).</summary>
	public float endValue;

	/// <summary>
	/// Inside when the object's ground position is within radius of the centre and within half the
	/// arc of the forward axis.
	/// </summary>
	public override bool IsInside(StageObject stageObject)
	{
		if (stageObject == null)
		{
			return false;
		}
		Vector3 v = stageObject.myTransform.position - transform.position;
		v.y = 0f;
		if (v.sqrMagnitude > radius * radius)
		{
			return false;
		}
		if (degree >= 360f || v.sqrMagnitude == 0f)
		{
			return true;
		}
		Vector3 forward = transform.forward;
		forward.y = 0f;
		return Vector3.Angle(forward, v) <= degree * 0.5f;
	}

	/// <summary>
	/// The live characters inside; filter(owner, character) must also be true for each when given.
	/// </summary>
	public override List<Character> GetCharactersInside(Func<StageObject, StageObject, bool> filter = null)
	{
		List<Character> result = new List<Character>();
		if (!Singleton<CharacterManager>.IsValid())
		{
			return result;
		}
		foreach (Character chara in Singleton<CharacterManager>.I.GetValidCharas())
		{
			if (chara == null)
			{
				continue;
			}
			if (filter != null && !filter(owner, chara))
			{
				continue;
			}
			if (IsInside(chara))
			{
				result.Add(chara);
			}
		}
		return result;
	}

	/// <summary>
	/// The targetable, live stage objects (not characters) inside, as a new list.
	/// </summary>
	public List<StageObject> GetTargetableObjectsInside()
	{
		List<StageObject> result = new List<StageObject>();
		if (!Singleton<StageManager>.IsValid())
		{
			return result;
		}
		foreach (StageObject obj in Singleton<StageManager>.I.stageObjects)
		{
			if (obj == null || obj is Character)
			{
				continue;
			}
			if (!obj.IsTargetable || obj.IsDead() || !obj.gameObject.activeInHierarchy)
			{
				continue;
			}
			if (IsInside(obj))
			{
				result.Add(obj);
			}
		}
		return result;
	}

	/// <summary>
	/// Filter that leaves the area's owner out.
	/// </summary>
	public bool FilterOwner(StageObject areaOwner, StageObject chara)
	{
		return chara != areaOwner;
	}

	/// <summary>
	/// iTween step of a growing circle: value runs 0 to 1, the radius (and drawn size) up to
	/// endValue.
	/// </summary>
	private void OnUpdateCreateRadius(float value)
	{
		radius = endValue * value;
		transform.localScale = Vector3.one * radius;
	}

	/// <summary>
	/// iTween step of the fade-out: value runs 0 to 1, the drawn colour to transparent.
	/// </summary>
	private void OnUpdateErase(float value)
	{
		renderer.material.color = new Color(color.r, color.g, color.b, color.a * (1f - value));
	}

	private void OnCompleteErase()
	{
		Destroy(gameObject);
	}
}
