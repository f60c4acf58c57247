/*
 * Drives the weapon draw result screen. Open passes the result and a completion callback to the
 * OpenImp coroutine. Update spins every object in weaponList around its Y axis using a shared
 * timer. The back button reports false to the callback and the once-more button reports true.
 * During the weapon-equip tutorial, a pointing finger sits on the back button, and a one-time talk
 * page is shown until the player closes it.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UI_GachaWeaponResult : MonoBehaviour
{
	// _ SUB

	[System.Serializable]
	public	class WeaponInfo
	{
		public	GameObject					obj;
		public	GameObject					obj2;
		public	System.Collections.Generic.List<UISprite>		rarity;
		public	UISprite					weaponSprite;
		public	UILabel						name;
		public	UILabel						hit;
		public	UILabel						atk;
		public	UILabel						def;
		public	UILabel						agi;
		public	UISprite					effect1label;
		public	UILabel						effect1;
		public	UISprite					effect2label;
		public	UILabel						effect2;
	}

	// ~ SUB

	// _ NAME

	// _ PROPERTY

	public	UI_Gacha			Owner										{get; set;}

	// ~ PROPERTY

	// _  PARAMETER

	[SerializeField]public	UIButton						m_ButtonBack;
	[SerializeField]public	UIButton						m_ButtonOnceMore;

	[SerializeField] private				UIPanel							weaponPanel;
	[SerializeField] private		List<WeaponInfo>				weaponPanelList;
	[SerializeField] private		UILabel							m_LabelCrystalNum;

	[SerializeField] private		Camera							camera3D;

	// ~ PARAMETER

	private				GachaWeaponExeModel.Param		gachaResult;
	/// <summary>
	/// Receives false from OnButtonBack and true from OnButtonGacha. While it is null, both buttons
	/// do nothing.
	/// </summary>
	private				System.Action<bool>				completeCallback;
	private				float							timer;

	/// <summary>
	/// At most one talk and one finger exist at a time, because each Create method destroys the
	/// previous one first and OnDestroy removes both.
	/// </summary>
	private				UI_SimpleTalk					m_SimpleTalk;
	private				GameObject						m_Finger;

	// ~ NAME

	private				List<GameObject>				weaponList					= new List<GameObject>();

	private			void OnDestroy()
	{
		DestroySimpleTalk();
		DestroyFinger();
	}

	// _ METHOD

	public	void	Open(GachaWeaponExeModel.Param param, System.Action<bool> onComplete)
	{
		StartCoroutine(OpenImp(param,onComplete));
	}

	public void RefreshCrystalNum()
	{
		m_LabelCrystalNum.text = string.Format(
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL),
			Singleton<GlobalDataManager>.I.m_Player.status.crystal);
	}

	// ~ METHOD
	// ~ UNITY

	private	void	Update()
	{
		foreach (GameObject iter in weaponList)
		{
			// Entries destroyed elsewhere stay in the list and compare equal to null through
			// Unity's overloaded null check, so they are skipped.
			if (iter == null || iter.Equals(null))
			{continue;}

			Vector3		rotation		    = iter.transform.localRotation.eulerAngles;
			// Only Y is replaced, so X and Z tilt is kept. At 20 degrees per second, a timer of
			// 4.5 gives 90 + 90 = 180 degrees.
			rotation.y							= 90f + timer * 20.0f;
			iter.transform.localRotation		= Quaternion.Euler(rotation);
		}

		// The timer advances after rotating, so the first frame uses exactly 90 degrees.
		timer									+= Singleton<TimeManager>.I.DeltaTime3D;
	}

	// ~ UNITY

	// _ TUTORIAL

	private	UI_SimpleTalk	CreateSimpleTalk(GameObject parent)
	{
		DestroySimpleTalk();
		GameObject	go = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		// Reparenting keeps world scale, so the local scale is reset to one to size the talk by
		// its new parent.
		go.transform.parent					= parent.transform;
		go.transform.localScale				= Vector3.one;
		m_SimpleTalk						= go.GetComponent<UI_SimpleTalk>();
		return	m_SimpleTalk;
	}

	private void	DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk					= null;
		}
	}

	private	GameObject	CreateFinger(GameObject parent)
	{
		DestroyFinger();
		m_Finger							= Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		m_Finger.transform.parent			= parent.transform;
		m_Finger.transform.localScale		= Vector3.one;
		m_Finger.transform.localPosition	= Vector3.zero;
		return	m_Finger;
	}

	private void	DestroyFinger()
	{
		if (m_Finger != null)
		{
			Destroy(m_Finger);
			m_Finger						= null;
		}
	}

	public void		TutorialGachaWeaponResult()
	{
		// The finger appears every time the equip tutorial is active. The talk appears only until
		// its close callback records "gacha_weapon_result", so leaving before closing the talk
		// shows it again next time.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial() == true)
		{
			{
				CreateFinger(m_ButtonBack.gameObject);
			}

			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_weapon_result") == false)
			{
				UI_SimpleTalk				talk		= CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
				UI_SimpleTalk.OpenInfo		info		= new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo		info2		= new UI_SimpleTalk.PageInfo();
				info2.m_Body							= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_EQUIP);
				info2.SetCharacter(CardModel.Param.NPCIndex.Baron);
				info.m_PageInfos.Add(info2);

				talk.Open(info,() => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_weapon_result");
					DestroySimpleTalk();
				});
			}
		}
	}

	// ~ TUTORIAL


	// _ CALLBACK

	private	void	OnButtonBack()
	{
		if (completeCallback != null)
		{completeCallback(false);}
	}

	private	void	OnButtonGacha()
	{
		if (completeCallback != null)
		{completeCallback(true);}
	}

	// ~ CALLBACK
}
