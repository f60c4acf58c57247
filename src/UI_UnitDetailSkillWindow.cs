/*
 * Shows a card's leader, action and auto skills. InitParam blanks all nine labels. Setup fills
 * them from a CardModel.Param, showing "なし" for any skill whose name is null or empty.
 */
using UnityEngine;

public class UI_UnitDetailSkillWindow : MonoBehaviour
{
	//スキル用
	[SerializeField]
	private UILabel leaderSkillName;
	[SerializeField]
	private UILabel leaderSkillDesc;
	[SerializeField]
	private UILabel actionSkillName1;
	[SerializeField]
	private UILabel actionSkillDesc1;
	[SerializeField]
	private UILabel actionSkillName2;
	[SerializeField]
	private UILabel actionSkillDesc2;
	[SerializeField]
	private UILabel autoSkillName1;
	[SerializeField]
	private UILabel autoSkillName2;
	[SerializeField]
	private UILabel autoSkillName3;

	//スキルウィンドウの初期化
	public void InitParam()
	{
		leaderSkillName.text	= string.Empty;
		leaderSkillDesc.text	= string.Empty;
		actionSkillName1.text	= string.Empty;
        actionSkillDesc1.text   = string.Empty;
        actionSkillName2.text   = string.Empty;
		actionSkillDesc2.text	= string.Empty;
		autoSkillName1.text	= string.Empty;
		autoSkillName2.text	= string.Empty;
		autoSkillName3.text	= string.Empty;
	}

	public void Setup( CardModel.Param param )
	{
		// Only names get the "なし" fallback; descriptions are copied as given, so an empty skill
		// shows "なし" with a blank description.
		leaderSkillName.text	= string.IsNullOrEmpty(param.lsName)	? "なし" : param.lsName;
		leaderSkillDesc.text	= param.lsDesc;
		actionSkillName1.text	= string.IsNullOrEmpty(param.asName1)	? "なし" : param.asName1;
        actionSkillDesc1.text   = param.asDesc1;
        actionSkillName2.text   = string.IsNullOrEmpty(param.asName2)	? "なし" : param.asName2;
		actionSkillDesc2.text	= param.asDesc2;
		// Auto skills have names only, with no description labels.
		autoSkillName1.text		= string.IsNullOrEmpty(param.ps1Name)	? "なし" : param.ps1Name;
		autoSkillName2.text		= string.IsNullOrEmpty(param.ps2Name)	? "なし" : param.ps2Name;
		autoSkillName3.text		= string.IsNullOrEmpty(param.ps3Name)	? "なし" : param.ps3Name;
	}

	/// <summary>
	/// Start and Update do nothing, so the labels change only through InitParam and Setup.
	/// </summary>
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
