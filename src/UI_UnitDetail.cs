/*
 * The unit detail dialog (prefab UI/Prefabs/UI_UnitDetail): its parameter window shows the unit's
 * stats (the own-unit breakdown, or a helper's totals and skills), its skill window the card's
 * skills. A card whose detail has not been fetched yet is completed from the server first, as
 * UI_CardDetail does. The OK/Yes button answers true, Back/No answers false.
 */
using UnityEngine;
using App.Network;

public class UI_UnitDetail : MonoBehaviour
{
	[SerializeField]
	private UI_UnitDetailParameterWindow m_ParameterWindow;
	[SerializeField]
	private UI_UnitDetailSkillWindow m_SkillWindow;

	public UnitModel.Param m_Unit;
	private System.Action<UI_UnitDetail, bool> m_OnClose = null;

	public void Open(UnitModel.Param unit, Dialog.Type type, System.Action<UI_UnitDetail, bool> onClose)
	{
		m_Unit = unit;
		m_OnClose = onClose;

		m_ParameterWindow.InitParam();
		m_SkillWindow.InitParam();

		if (unit.Card.IsValidDetail())
		{
			OpenImmediate();
			return;
		}

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		var param = new DeckUserCardDetailSendParam();
		param.ucId = unit.Card.ucId;
		Singleton<NetworkManager>.I.Request(DeckUserCardDetailModel.URL, param, (DeckUserCardDetailModel ret) =>
		{
			if (ret.Error == Error.Success)
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				unit.Card += ret.result.cardDetail;
				OpenImmediate();
				return;
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
			{
				if (sel == Dialog.Result.Yes)
				{
					Open(unit, type, onClose);
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
		}, string.Empty);
	}

	private void OpenImmediate()
	{
		// 自分の武将か (所持カードにあるか); helpers and NPCs are not
		bool isMine = Singleton<GlobalDataManager>.I.m_Player.stockCards.Exists(c => c.ucId == m_Unit.Card.ucId);
		// 親愛度のない特別な武将
		bool isSpecial = m_Unit.Card.excludeFlag == 1;

		m_ParameterWindow.Setup(m_Unit, isMine, isSpecial);
		m_SkillWindow.Setup(m_Unit.Card);
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button OK":
			case "Button Yes":
				if (m_OnClose != null)
				{
					m_OnClose(this, true);
				}
				break;

			case "Button Back":
			case "Button No":
				if (m_OnClose != null)
				{
					m_OnClose(this, false);
				}
				break;
		}
	}
}
