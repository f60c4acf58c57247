using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The action-skill cut-in of the in-game UI: shows the player's bust picture and the skill's
/// name for a moment, then hides itself and reports the end.
/// </summary>
public class CutIn : MonoBehaviour
{
	[SerializeField]
	private UITexture charaTexture;
	[SerializeField]
	private UILabel skillNameLabel;
	[SerializeField]
	private float displayTime = 1.5f;

	public void Play(Player player, string skillName, Action onComplete)
	{
		gameObject.SetActive(true);
		if (charaTexture != null && player != null && player.unit != null && player.unit.Card != null)
		{
			string path = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, player.unit.Card.cardId);
			charaTexture.mainTexture = Singleton<ResourceManager>.I.Load(path) as Texture2D;
		}
		if (skillNameLabel != null)
		{
			skillNameLabel.text = skillName;
		}
		StopAllCoroutines();
		StartCoroutine(PlayCoroutine(onComplete));
	}

	private IEnumerator PlayCoroutine(Action onComplete)
	{
		yield return new WaitForSeconds(displayTime);
		gameObject.SetActive(false);
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
