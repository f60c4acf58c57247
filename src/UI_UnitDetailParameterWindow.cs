/*
 * Fills a unit detail status panel in one of two layouts. InitParam blanks every label. Setup
 * reads a UnitModel.Param and, depending on isMine, shows either the mineRoot breakdown (base,
 * weapon, town and total per stat) or the helperRoot view (totals plus skill text). It also moves
 * the panel and resizes its background sprite to fit. The parameters and helperValues arrays are
 * indexed by ParameterType, so their inspector entries must follow the order HP, SP, Atk, Def,
 * Hit, Agi.
 */
using UnityEngine;

public class UI_UnitDetailParameterWindow : MonoBehaviour
{
	/// <summary>
	/// Each value doubles as an array index; Max is the stat count used to size the arrays, not a
	/// stat itself.
	/// </summary>
	private enum ParameterType
	{
		HP,//体力
		SP,//気力
		Atk,//戦闘力
		Def,//守備力
		Hit,//命中力
		Agi,//俊敏性
		Max
	}

	//ステータス用
	[SerializeField]
	private UILabel m_LabelName;//武将の名前
	[SerializeField]
	private UILabel m_LabelNickName;//武将の通称
	[SerializeField]
	public UnityEngine.GameObject loveRoot;
	[SerializeField]
	private UI_UnitDetailParameterItem[] parameters = new UI_UnitDetailParameterItem[(int)ParameterType.Max];

	/// <summary>
	/// Not serialized; Setup fetches it from the UISprite on this same object on every call, so
	/// that component must be present.
	/// </summary>
	private UISprite bg;
	[SerializeField]
	private UnityEngine.GameObject mineRoot;
	[SerializeField]
	private UnityEngine.GameObject helperRoot;
	[SerializeField]
	private UILabel[] helperValues = new UILabel[(int)ParameterType.Max];

	[SerializeField]
	private UILabel helperLeaderSkillName;
	[SerializeField]
	private UILabel helperLeaderSkillDesc;
	[SerializeField]
	private UILabel helperActionSkillName1;
	[SerializeField]
	private UILabel helperActionSkillDesc1;
	[SerializeField]
	private UILabel helperActionSkillName2;
	[SerializeField]
	private UILabel helperActionSkillDesc2;

	//ステータスウィンドウの初期化
	public void InitParam()
	{
		m_LabelName.text		= string.Empty;
		m_LabelNickName.text	= string.Empty;
        foreach (var param in parameters)
        {
            param.InitParam();
        }
		// Clears the helper totals too, so no helper text lingers from an earlier unit.
		foreach (var param in helperValues)
		{
			param.text = string.Empty;
		}
		helperLeaderSkillName.text = string.Empty;
		helperLeaderSkillDesc.text = string.Empty;
		helperActionSkillName1.text = string.Empty;
		helperActionSkillDesc1.text = string.Empty;
		helperActionSkillName2.text = string.Empty;
		helperActionSkillDesc2.text = string.Empty;
	}

	//表示
	public void Setup( UnitModel.Param unit, bool isMine, bool isSpecial )
	{
		bg = GetComponent<UISprite>();
		m_LabelName.text	= unit.Name;
		m_LabelNickName.text = unit.Card.nickName;

		// The own-unit layout sits at y 100 with a 540-high background; the helper layout sits at
		// y 150 with a 580-high background.
		if (isMine)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, 100.0f, transform.localPosition.z);
			bg.height = 540;
			mineRoot.SetActive(true);
			helperRoot.SetActive(false);
			UI_UnitDetailParameterItem item;
			item = parameters[(int)ParameterType.HP];
			// The base column is the card stat plus its add bonus, e.g. hp 1000 and addHp 50 show
			// "1050"; the total comes from unit.HP and is not summed here.
			item.baseValue.text = (unit.Card.hp + unit.Card.addHp).ToString();
			// HP and SP take no weapon bonus, so their weapon column stays blank.
			item.weaponValue.text = string.Empty;
			// Shows the flat town bonus and the rate as a percent, e.g. TownAddHP 30 with rate 0.5
			// gives "+30(+50%)".
			item.townValue.text = "+" + unit.TownAddHP + "(+" + (unit.TownAddHPRate * 100.0f).ToString() + "%)";
			item.totalValue.text = unit.HP.ToString();
			item = parameters[(int)ParameterType.SP];
			item.baseValue.text = (unit.Card.sp + unit.Card.addSp).ToString();
			item.weaponValue.text = string.Empty;
			item.townValue.text = "+" + unit.TownAddSP + "(+" + (unit.TownAddSPRate * 100.0f).ToString() + "%)";
			item.totalValue.text = unit.SP.ToString();
			item = parameters[(int)ParameterType.Atk];
			item.baseValue.text = (unit.Card.atk + unit.Card.addAtk).ToString();
			item.weaponValue.text = "+" + unit.Weapon.atk;
			item.townValue.text = "+" + unit.TownAddAtk + "(+" + (unit.TownAddAtkRate * 100.0f).ToString() + "%)";
			item.totalValue.text = unit.Atk.ToString();
			item = parameters[(int)ParameterType.Def];
			item.baseValue.text = (unit.Card.def + unit.Card.addDef).ToString();
			item.weaponValue.text = "+" + unit.Weapon.def;
			item.townValue.text = "+" + unit.TownAddDef + "(+" + (unit.TownAddDefRate * 100.0f).ToString() + "%)";
			item.totalValue.text = unit.Def.ToString();
			item = parameters[(int)ParameterType.Hit];
			item.baseValue.text = (unit.Card.hit + unit.Card.addHit).ToString();
			item.weaponValue.text = "+" + unit.Weapon.hit;
			item.townValue.text = "+" + unit.TownAddHit + "(+" + (unit.TownAddHitRate * 100.0f).ToString() + "%)";
			item.totalValue.text = unit.Hit.ToString();
			item = parameters[(int)ParameterType.Agi];
			item.baseValue.text = (unit.Card.agi + unit.Card.addAgi).ToString();
			item.weaponValue.text = "+" + unit.Weapon.agi;
			item.townValue.text = "+" + unit.TownAddAgi + "(+" + (unit.TownAddAgiRate * 100.0f).ToString() + "%)";
			item.totalValue.text = unit.Agi.ToString();
			// isSpecial is read only in this branch, where it hides loveRoot.
			if (isSpecial)
			{
				loveRoot.gameObject.SetActive(false);
			}
			else
            {
                loveRoot.gameObject.SetActive(true);
			}
		}
		else
		{
			transform.localPosition = new Vector3(transform.localPosition.x, 150.0f, transform.localPosition.z);
			bg.height = 580;
			mineRoot.SetActive(false);
			helperRoot.SetActive(true);
			// Helpers get only the final totals, with no breakdown.
			helperValues[(int)ParameterType.HP].text = unit.HP.ToString();
			helperValues[(int)ParameterType.SP].text = unit.SP.ToString();
			helperValues[(int)ParameterType.Atk].text = unit.Atk.ToString();
			helperValues[(int)ParameterType.Def].text = unit.Def.ToString();
			helperValues[(int)ParameterType.Hit].text = unit.Hit.ToString();
			helperValues[(int)ParameterType.Agi].text = unit.Agi.ToString();
			helperLeaderSkillName.text	= unit.Card.lsName;
			helperLeaderSkillDesc.text	= unit.Card.lsDesc;
			helperActionSkillName1.text	= unit.Card.asName1;
			helperActionSkillDesc1.text = unit.Card.asDesc1;
			helperActionSkillName2.text = unit.Card.asName2;
			helperActionSkillDesc2.text = unit.Card.asDesc2;

			// loveRoot is hidden for helpers whatever isSpecial is.
			loveRoot.gameObject.SetActive(false);
		}
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
