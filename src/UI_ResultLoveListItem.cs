/*
 * Shows a card's affection gauge in a result slot. SetupNobody blanks the slot. SetupCard stores
 * the card and user card and shows the before values; it must run before Open, which reads
 * m_UserCard. For cards whose excludeFlag is 1, the gauge is hidden and Open just waits one frame.
 * For other cards, Open chains iTween tweens named "love" one level at a time. Each tween climbs
 * to the smaller of after.love and the current level's loveNext. Its completion either raises the
 * level, lights another heart and starts the next tween, or writes the final value and sets
 * m_IsComplete after a short wait. The coroutine checks m_IsComplete each frame and then calls
 * onComplete.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_ResultLoveListItem : MonoBehaviour
{
	[SerializeField] private UISprite m_SpriteBG;
	[SerializeField] public UITexture m_TextureCara;
	[SerializeField] private UILabel m_LabelLove;
	[SerializeField] private UISlider m_SliderLove;
	/// <summary>
	/// One icon per affection level; SetLevelIcon turns on as many as the level.
	/// </summary>
	[SerializeField] private List<UISprite> m_SpriteHeartIcons;
	[SerializeField] private GameObject m_HeartIconsObject;

	private bool m_IsComplete;
	private bool m_IsExclusive;
	private bool m_hasLevelUp;
	public UnitModel.Param m_Unit;
	public CardModel.Param m_Card;
	public QuestCompleteModel.UserCard m_UserCard;
	/// <summary>
	/// The running love value and level are shared by the tween callbacks and carried from one
	/// level's tween to the next.
	/// </summary>
	private float m_NowLove;
	private int m_NowLoveLevel;
	/// <summary>
	/// Counts updates across all of the item's love tweens to pace the count sound.
	/// </summary>
	private int m_CountSE;

	public void SetupNobody()
	{
		m_Card = null;
		m_UserCard = null;
		m_SpriteBG.spriteName = "bg_chara";
		m_SliderLove.gameObject.SetActive(false);
		m_LabelLove.gameObject.SetActive(false);
		m_TextureCara.gameObject.SetActive(false);
		m_HeartIconsObject.gameObject.SetActive(false);
	}

	public void SetupCard(CardModel.Param card, QuestCompleteModel.UserCard uc, Texture2D tex)
	{
		m_Card = card;
		m_UserCard = uc;
		m_TextureCara.mainTexture = tex;
		m_TextureCara.color = Color.white;

		CheckExclusive(card);
		WriteLove(m_UserCard.before.love, m_UserCard.before.loveLevel);
		SetSpriteBG();
		SetLevelIcon(m_UserCard.before.loveLevel);
		m_SliderLove.value = GetSliderValue(m_UserCard.before.loveLevel, m_UserCard.before.love);
	}

	public bool IsSetCard()
	{
		return m_Card != null && m_UserCard != null;
	}

	public void Open(System.Action onComplete)
	{
		StartCoroutine(Open_Impl(onComplete));
	}

	private System.Collections.IEnumerator Open_Impl(System.Action onComplete)
	{
		if (!m_IsExclusive)
		{
			m_IsComplete = false;
			m_NowLoveLevel = m_UserCard.before.loveLevel;
			m_NowLove = m_UserCard.before.love;
			// The first tween stops at the current level's upper bound; OnCompleteLoveEffect
			// continues from there.
			StartLoveEffect(m_NowLove, Mathf.Min(m_UserCard.after.love, GetLoveMax(m_NowLoveLevel)));

			// m_IsComplete is only set by the timer tween at the end of OnCompleteLoveEffect.
			while (!m_IsComplete)
			{
				yield return new WaitForEndOfFrame();
			}

			onComplete();
		}
		else
		{
			yield return new WaitForEndOfFrame();

			onComplete();
		}
	}

	private void CheckExclusive(CardModel.Param card)
	{
		m_IsExclusive = card.excludeFlag == 1;
		if (m_IsExclusive)
		{
			m_SliderLove.gameObject.SetActive(false);
			m_LabelLove.gameObject.SetActive(false);
		}
		else
		{
			m_SliderLove.gameObject.SetActive(true);
			m_LabelLove.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Returns loveNext for the level, or int.MaxValue when loveInfos has no entry for it.
	/// </summary>
	private int GetLoveMax(int level)
	{
		var info = m_UserCard.loveInfos.Where(i => i.loveLevel == level);
		if (info.Count() <= 0)
		{
			return int.MaxValue;
		}
		return info.FirstOrDefault().loveNext;
	}

	private int GetLoveMin(int level)
	{
		var info = m_UserCard.loveInfos.Where(i => i.loveLevel == level);
		if (info.Count() <= 0)
		{
			return 0;
		}
		return info.FirstOrDefault().lovePrev;
	}

	/// <summary>
	/// Level 5 or above always shows a full bar. Otherwise the result is the fraction of the
	/// level's range: min 0, max 100 and love 40 give 0.4.
	/// </summary>
	private float GetSliderValue(int level, float love)
	{
		if (level >= 5)
		{
			return 1f;
		}
		int max = GetLoveMax(level);
		int min = GetLoveMin(level);
		return (love - min) / (max - min);
	}

	/// <summary>
	/// Shows progress within the level, for example current 140, min 100, max 200 gives "40/100".
	/// </summary>
	private void WriteLove(int currentLove, int minLove, int maxLove)
	{
		m_LabelLove.text = string.Format("{0}/{1}", currentLove - minLove, maxLove - minLove);
	}

	private void WriteLove(int currentLove, int level)
	{
		if (level >= 5)
		{
			m_LabelLove.text = "MAX";
		}
		else
		{
			WriteLove(currentLove, GetLoveMin(level), GetLoveMax(level));
		}
	}

	private void SetSpriteBG()
	{
		var spriteName = m_Card.GetResultBGSpriteName();
		if (string.IsNullOrEmpty(spriteName))
		{
			spriteName = "bg_chara";
		}
		m_SpriteBG.spriteName = spriteName;
	}

	/// <summary>
	/// Turns on the first `level` icons and turns off the rest. With animFlag set, icons that were
	/// off get a punch-scale on their parent when they turn on.
	/// </summary>
	private void SetLevelIcon(int level, bool animFlag = false)
	{
		int i;
		for (i = 0; i < level && i < m_SpriteHeartIcons.Count; i++)
		{
			if (animFlag && !m_SpriteHeartIcons[i].gameObject.activeInHierarchy)
			{
				m_SpriteHeartIcons[i].gameObject.SetActive(true);
				iTween.PunchScale(m_SpriteHeartIcons[i].transform.parent.gameObject, iTween.Hash("amount", Vector3.one * 1.5f, "time", 0.75f, "easetype", iTween.EaseType.easeInSine));
			}
			else
			{
				m_SpriteHeartIcons[i].gameObject.SetActive(true);
			}
		}
		for (; i < m_SpriteHeartIcons.Count; i++)
		{
			m_SpriteHeartIcons[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only the tween currently named "love" is affected; later levels' tweens are started by
	/// OnCompleteLoveEffect.
	/// </summary>
	public void Skip()
	{
		iTween.StopAndCompleteByName(gameObject, "love");
	}

	private void StartLoveEffect(float start, float end)
	{
		float diffLove = end - start;
		float diffAfterBefore = m_UserCard.after.love - m_UserCard.before.love;
		// Each tween gets a share of 0.5 seconds in proportion to its part of the total gain.
		// Example: before 80 and after 180 with the segment 80 to 100 give 0.5 * 20 / 100 = 0.1
		// seconds. The time is never below 0.01 seconds.
		float time = diffAfterBefore > 0 ? 0.5f * diffLove / diffAfterBefore : 0f;

		System.Action<float> UpdateExpView = OnUpdateLoveEffect;
		System.Action CompleteExpView = OnCompleteLoveEffect;

		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "love",
			"from", start,
			"to", end,
			"time", Mathf.Max(time, 0.01f),
			"onupdate", UpdateExpView,
			"oncomplete", CompleteExpView
		));
	}

	private void OnUpdateLoveEffect(float val)
	{
		m_NowLove = val;
		m_SliderLove.value = GetSliderValue(m_NowLoveLevel, m_NowLove);
		WriteLove((int)m_NowLove, m_NowLoveLevel);

		m_CountSE++;
		// The count sound plays on every fourth update.
		if (m_CountSE % 4 == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
		}
	}

	private void OnCompleteLoveEffect()
	{
		// Another level remains: raise it, light its heart and animate the next tween from where
		// the last one stopped.
		if (m_NowLoveLevel < m_UserCard.after.loveLevel)
		{
			m_NowLoveLevel++;
			SetLevelIcon(m_NowLoveLevel, true);
			StartLoveEffect(m_NowLove, Mathf.Min(m_UserCard.after.love, GetLoveMax(m_NowLoveLevel)));

			// On reaching the final level, the count sound plays and effect 286 is created and
			// attached at this item's position.
			if (m_NowLoveLevel == m_UserCard.after.loveLevel)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
				var p = transform;
				var effect = Singleton<EffectManager>.I.Create(286, p);

				if (effect != null)
				{
					effect.Parent = p;
					effect.LocalPosition = Vector3.zero;
					effect.LocalScale = Vector3.one;
				}
			}
		}
		else
		{
			// Writes the final value, which shows "MAX" at level 5 or above.
			WriteLove(m_UserCard.after.love, m_UserCard.after.loveLevel);

			float waitTime = 0f;

			if (m_UserCard.before.love < m_UserCard.after.love) {
				waitTime = 0.75f;
				iTween.PunchScale(m_LabelLove.gameObject, iTween.Hash("amount", Vector3.one * 1.5f, "time", 0.75f, "easetype", iTween.EaseType.easeInSine));
			}

			// This value tween only serves as a timer: 0.75 seconds when love was gained (matching
			// the punch) and 0 otherwise.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0f,
				"to", 1f,
				"time", waitTime,
				"onupdate", string.Empty,
				"oncomplete", (System.Action)(() => {
					m_IsComplete = true;
				})
			));
		}
	}
}
