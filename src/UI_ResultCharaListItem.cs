/*
 * Shows one unit's quest result: the labels first get the unit's stats from before the quest, then
 * its 3D model is loaded and placed under m_ModelParent. After half a second an iTween value tween
 * named "exp" raises the experience from the before value to the after value. Each time the
 * running experience reaches the current level's expNext, the level label goes up and a level-up
 * cue plays. When that tween completes, the after stats and their increases are written, the
 * looping "se" sound tween is stopped, m_IsComplete is set and the caller's onComplete runs. Skip
 * jumps the "exp" tween to its end, and the detail button does nothing until the sequence has
 * finished.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class UI_ResultCharaListItem : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelLevel;
	[SerializeField] private UILabel m_LabelLevelAdd;
	[SerializeField] private UILabel m_LabelExp;
	[SerializeField] private UILabel m_LabelExpAdd;
	[SerializeField] private UILabel m_LabelHP;
	[SerializeField] private UILabel m_LabelHPAdd;
	[SerializeField] private UILabel m_LabelSP;
	[SerializeField] private UILabel m_LabelSPAdd;
	[SerializeField] private UILabel m_LabelAtk;
	[SerializeField] private UILabel m_LabelAtkAdd;
	[SerializeField] private UILabel m_LabelDef;
	[SerializeField] private UILabel m_LabelDefAdd;
	[SerializeField] private UILabel m_LabelHit;
	[SerializeField] private UILabel m_LabelHitAdd;
	[SerializeField] private UILabel m_LabelAgi;
	[SerializeField] private UILabel m_LabelAgiAdd;
	[SerializeField] private UISlider m_SliderExp;
	[SerializeField] private UILabel m_LabelLevelUp;
	[SerializeField] private GameObject m_ModelParent;

	/// <summary>
	/// Kept so OnButton can pass the same unit to the detail dialog.
	/// </summary>
	private UnitModel.Param m_Unit;
	private Player m_Player;
	/// <summary>
	/// Set to true only in CompleteExpView and reset at the start of each Open.
	/// </summary>
	private bool m_IsComplete;

	public void Open(UnitModel.Param unit, QuestCompleteModel.UserCard uc, System.Action onComplete)
	{
		StartCoroutine(Open_Impl(unit, uc, onComplete));
	}

	private IEnumerator Open_Impl(UnitModel.Param unit, QuestCompleteModel.UserCard uc, System.Action onComplete) {
		m_Unit = unit;
		m_IsComplete = false;

		m_LabelName.text = unit.FullName;
		m_LabelLevel.text = uc.before.level.ToString();
		m_LabelLevelAdd.text = string.Empty;
		m_LabelExp.text = uc.before.exp.ToString();
		m_LabelExpAdd.text = string.Empty;
		m_LabelHP.text = uc.before.hp.ToString();
		m_LabelHPAdd.text = string.Empty;
		m_LabelSP.text = uc.before.sp.ToString();
		m_LabelSPAdd.text = string.Empty;
		m_LabelAtk.text = uc.before.atk.ToString();
		m_LabelAtkAdd.text = string.Empty;
		m_LabelDef.text = uc.before.def.ToString();
		m_LabelDefAdd.text = string.Empty;
		m_LabelHit.text = uc.before.hit.ToString();
		m_LabelHitAdd.text = string.Empty;
		m_LabelAgi.text = uc.before.agi.ToString();
		m_LabelAgiAdd.text = string.Empty;
		// The bar starts at the before experience's fraction of the before level's range; see
		// GetExpSliderValue.
		m_SliderExp.value = GetExpSliderValue(uc.before.level, uc.before.exp, uc);
		m_LabelLevelUp.gameObject.SetActive(false);

		// The unit's assets must finish loading before PopOutGameCharacter is called.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnit(unit));

		m_Player = Singleton<CharacterManager>.I.PopOutGameCharacter(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("WCAT_UI"));
		m_Player.transform.parent = m_ModelParent.transform;
		m_Player.transform.localPosition = Vector3.zero;
		m_Player.transform.localScale = Vector3.one;
		m_Player.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
		// TargetRotate is given the same rotation as the transform.
		m_Player.TargetRotate = Quaternion.AngleAxis(180f, Vector3.up);
		Motion.PlayIdleForInn (0, m_Player.animation, m_Player.unit.Card.motionType, m_Player.EquipWeapon.type, ref m_Player.currentAnimationName);

		yield return new WaitForSeconds(0.5f);

		// While the level-up label is still scaled above 1 (it starts at 1.5 on each level-up),
		// alpha stays at 1. Once the label has shrunk back, alpha follows the ping-pong tween
		// between 0.2 and 1.
		System.Action<float> UpdateLevelUpColor = (val) => {
			Color color = m_LabelLevelUp.color;
			color.a = m_LabelLevelUp.transform.localScale.x <= 1 ? val : 1f;
			m_LabelLevelUp.color = color;
		};
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.2f, "to", 1, "time", 0.75f, "loopType", iTween.LoopType.pingPong, "easeType", iTween.EaseType.easeOutQuad, "onupdate", UpdateLevelUpColor));

		int countSE = 0;

		// Plays the count sound on every second update of a 60-second tween. CompleteExpView stops
		// this tween by its name "se".
		System.Action<float> UpdateCallSE = (val) => {
			countSE++;
			if (countSE % 2 == 0) {
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
			}
		};

		iTween.ValueTo(gameObject, iTween.Hash("name", "se", "from", 0, "to", 1, "time", 60, "onupdate", UpdateCallSE));
		m_LabelLevel.gameObject.SetActive(true);
		m_LabelExp.gameObject.SetActive(true);
		m_SliderExp.gameObject.SetActive(true);

		// This is 0 when no experience was gained, and the "exp" tween below then runs for 0.01
		// seconds.
		int addExp = uc.after.exp - uc.before.exp;
		int nowLevel = uc.before.level;

		// val runs from 0 to 1. nowLevel is captured and keeps its value between calls, so each
		// level threshold is counted once. A while loop is used so several levels can be passed in
		// one update. Example: before exp 90, level 3 with expNext 100, addExp 30. At val 0.5,
		// nowExp is 105, so the level goes to 4 and the loop then checks level 4's expNext. A
		// level missing from expInfos returns int.MaxValue, which ends the loop.
		System.Action<float> UpdateExpView = (val) => {
			float diffExp = addExp * val;
			float nowExp = uc.before.exp + diffExp;
			while (nowExp >= GetExpMax(nowLevel, uc)) {
				nowLevel++;
				m_LabelLevel.text = nowLevel.ToString();
				m_LabelLevelAdd.text = string.Format("(↑{0:#,0})", nowLevel - uc.before.level);
				m_LabelLevel.color = m_LabelLevelAdd.color;
                Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup, false);
				m_LabelLevelUp.gameObject.SetActive(true);
				m_LabelLevelUp.gameObject.transform.localScale = Vector3.one * 1.5f;
				iTween.ScaleTo(m_LabelLevelUp.gameObject, iTween.Hash(
					"scale", Vector3.one,
					"time", 0.5f,
					"islocal", true,
					"easeType", iTween.EaseType.easeInCubic
				));
				if (m_Player != null)
				{
					Motion.CrossFadeWin(m_Player.animation, m_Player.EquipWeapon.type, ref m_Player.currentAnimationName);
				}
			}
			m_LabelExp.text = nowExp.ToString("#,0");
			// The increase label and its colour only appear once the experience has actually
			// moved.
			if (uc.before.exp != nowExp)
			{
				m_LabelExpAdd.text = string.Format("(↑{0:#,0})", diffExp);
				m_LabelExp.color = m_LabelExpAdd.color;
			}
			// The bar is measured against the range of the level reached so far, so it drops back
			// after each level-up.
			m_SliderExp.value = GetExpSliderValue(nowLevel, uc.before.exp + diffExp, uc);
		};

		// Runs UpdateExpView at val 1 so the final experience and level are shown even if the
		// tween was cut short.
		System.Action CompleteExpView = () => {
			UpdateExpView(1f);
			// The stat labels change only when the level changed; otherwise they keep the before
			// values.
			if (uc.before.level != uc.after.level)
			{
				m_LabelHP.text = uc.after.hp.ToString("#,0");
				m_LabelSP.text = uc.after.sp.ToString("#,0");
				m_LabelAtk.text = uc.after.atk.ToString("#,0");
				m_LabelDef.text = uc.after.def.ToString("#,0");
				m_LabelHit.text = uc.after.hit.ToString("#,0");
				m_LabelAgi.text = uc.after.agi.ToString("#,0");

				if (uc.after.hp != uc.before.hp)
				{
					m_LabelHPAdd.text = string.Format("(↑{0:#,0})", uc.after.hp - uc.before.hp);
					m_LabelHP.color = m_LabelHPAdd.color;
				}
				if (uc.after.sp != uc.before.sp)
				{
					m_LabelSPAdd.text = string.Format("(↑{0:#,0})", uc.after.sp - uc.before.sp);
					m_LabelSP.color = m_LabelSPAdd.color;
				}
				if (uc.after.atk != uc.before.atk)
				{
					m_LabelAtkAdd.text = string.Format("(↑{0:#,0})", uc.after.atk - uc.before.atk);
					m_LabelAtk.color = m_LabelAtkAdd.color;
				}
				if (uc.after.def != uc.before.def)
				{
					m_LabelDefAdd.text = string.Format("(↑{0:#,0})", uc.after.def - uc.before.def);
					m_LabelDef.color = m_LabelDefAdd.color;
				}
				if (uc.after.hit != uc.before.hit)
				{
					m_LabelHitAdd.text = string.Format("(↑{0:#,0})", uc.after.hit - uc.before.hit);
					m_LabelHit.color = m_LabelHitAdd.color;
				}
				if (uc.after.agi != uc.before.agi)
				{
					m_LabelAgiAdd.text = string.Format("(↑{0:#,0})", uc.after.agi - uc.before.agi);
					m_LabelAgi.color = m_LabelAgiAdd.color;
				}
			}

			// Stops the repeating count sound started above.
			iTween.StopByName(gameObject, "se");

			m_IsComplete = true;
			if (onComplete != null)
			{
				onComplete();
			}
		};

		// The tween lasts 2 seconds when experience was gained and 0.01 seconds otherwise, so
		// CompleteExpView still runs.
		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "exp",
			"from", 0,
			"to", 1,
			"time", (uc.after.exp - uc.before.exp) > 0 ? 2f : 0.01f,
			"onupdate", UpdateExpView,
			"oncomplete", CompleteExpView
		));
	}

	/// <summary>
	/// Returns expNext for the level, or int.MaxValue when expInfos has no entry for that level.
	/// </summary>
	private int GetExpMax(int level, QuestCompleteModel.UserCard uc)
	{
		var info = uc.expInfos.Where(i => i.level == level);
		if (info.Count() <= 0)
		{
			return int.MaxValue;
		}
		return info.FirstOrDefault().expNext;
	}

	/// <summary>
	/// Returns expPrev for the level, or 0 when expInfos has no entry for that level.
	/// </summary>
	private int GetExpMin(int level, QuestCompleteModel.UserCard uc)
	{
		var info = uc.expInfos.Where(i => i.level == level);
		if (info.Count() <= 0)
		{
			return 0;
		}
		return info.FirstOrDefault().expPrev;
	}

	/// <summary>
	/// Gives the fraction of the level's range already covered. Example: min 100, max 200, exp 150
	/// gives 0.5.
	/// </summary>
	private float GetExpSliderValue(int level, float exp, QuestCompleteModel.UserCard uc)
	{
		int max = GetExpMax(level, uc);
		int min = GetExpMin(level, uc);
		return (exp - min) / (max - min);
	}

	/// <summary>
	/// Ends the "exp" tween early.
	/// </summary>
	public void Skip() {
		iTween.StopAndCompleteByName(gameObject, "exp");
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Detail":

				// Clicks are ignored until the experience sequence has completed.
				if (!m_IsComplete)
				{
					return;
				}
				var dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitDetail")) as GameObject;
				dialogObj.transform.parent = transform;
				dialogObj.transform.localScale = Vector3.one;
				dialogObj.transform.position = Vector3.back;
				var dg = dialogObj.GetComponent<UI_UnitDetail>();
				// The dialog destroys itself whatever result it returns.
				dg.Open(m_Unit, Dialog.Type.OK, (item, ret) =>
				{
					Destroy(dg.gameObject);
				});
				break;
		}
	}
}
