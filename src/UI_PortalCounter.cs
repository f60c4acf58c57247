/*
 * The portal's counter (the scene behind the portal menus, OutGame/Portal/Portal.prefab): Play runs
 * one of its animation clips, named as the Anim values, telling onUpdate how far it has got (0 to
 * 1, the portal fades its black background with it) and onComplete when it has ended.
 */
using System;
using System.Collections;
using UnityEngine;

public class UI_PortalCounter : MonoBehaviour
{
	public enum Anim
	{
		Normal_In,
		Normal_Out,
		Event_In,
		Take_0012,
	}

	[SerializeField]
	private Animation counterAnimation;

	public void Play(Anim anim, Action<float> onUpdate, Action onComplete)
	{
		StopAllCoroutines();
		StartCoroutine(PlayAnimation(anim.ToString(), onUpdate, onComplete));
	}

	private IEnumerator PlayAnimation(string clipName, Action<float> onUpdate, Action onComplete)
	{
		Animation anime = (counterAnimation != null) ? counterAnimation : animation;
		float length = 0.0f;
		if (anime != null && anime[clipName] != null)
		{
			anime.Play(clipName);
			length = anime[clipName].length;
		}

		float time = 0.0f;
		while (time < length)
		{
			if (onUpdate != null)
			{
				onUpdate(time / length);
			}
			yield return null;
			time += Time.deltaTime;
		}

		if (onUpdate != null)
		{
			onUpdate(1.0f);
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
