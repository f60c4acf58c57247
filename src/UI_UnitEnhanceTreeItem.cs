/*
 * Shows one node of a skill tree. Setup stores the skill and camera, loads a gem model chosen by
 * skill type (for type 1, by effectType), parents it under this node and refreshes the lock icon.
 * SetPrevItem links the node to its predecessor: it points the connecting line at it and passes
 * its skill to the gem. Each frame, Update colours the line and toggles openLight from the
 * predecessor's learnStatus, using the brightness last computed by SetDistancePalse. Button
 * presses hand this node to m_OnClick, and GetMenuType maps the skill type to a menu category.
 */
using System;
using UnityEngine;
public class UI_UnitEnhanceTreeItem : MonoBehaviour
{
	//	===================================================================================

	string[] iconNames = { "icn_01", "icn_01", "icn_01", "icn_01", "icn_01", "icn_01", "icn_01" };
	/// <summary>
	/// gemNames is indexed by skill type. Entries 0 and 1 are empty because type 0 gets no gem and
	/// type 1 reads parameterGemNames by effectType instead, where an effectType of 0 also yields
	/// no gem.
	/// </summary>
	string[] gemNames = { string.Empty, string.Empty, "gem", "ComboGem", "SkillGem", "SkillGem", "SkillGem" };
	string[] parameterGemNames = { string.Empty, "AtkGem", "HitGem", "AgiGem", "SPGem", "HPGem", "DefGem" };

	//	===================================================================================
	//	Seriarize variables

	[SerializeField]
	UISprite m_SpriteIcon;
	[SerializeField]
	UISprite m_LockIcon;
	[SerializeField]
	public UISimpleLine m_SimpleLine;
	public UI_UnitEnhanceTreeItemLabel m_Label;

	//	===================================================================================
	//	Hide variables

	[HideInInspector]
	public SoulBoardGem m_Gem;
	[HideInInspector]
	public GameObject m_GemStone;
	[HideInInspector]
	public Camera parentCamera;
	public Action<UI_UnitEnhanceTreeItem> m_OnClick;
	[HideInInspector]
	public SkillTreeListModel.Skill m_Skill;
	[HideInInspector]
	public UI_UnitEnhanceTreeItem m_PrevItem;
	[HideInInspector]
	public UI_UnitEnhanceTree m_ParentTree;
	//	===================================================================================
	//	methods


	
	public void Setup(SkillTreeListModel.Skill skill, Camera cam)
	{
		m_Skill = skill;
		parentCamera = cam;

		string gemName = string.Empty;
		// Any type other than 0 and 1 indexes gemNames directly, so types must stay within 0..6.
		// For example, type 3 gives "ComboGem".
		if (skill.type == 0)
		{
			//	これはアイコンが直接貼られてるのでnot
		}
		else if (skill.type == 1)
		{
			// gemName集にはパラメータは一つ無いのでindexを直す
			gemName = parameterGemNames[skill.effectType];
		}
		else
		{
			gemName = gemNames[skill.type];
		}

		if (!string.IsNullOrEmpty(gemName))
		{
			// The loaded model is centred on this node, turned by the fixed Euler angles, shrunk
			// to 0.9 and given the skill.
			GameObject go = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath(gemName)));
			m_Gem = go.AddComponent<SoulBoardGem>();
			m_Gem.transform.parent = transform;
			m_Gem.transform.localPosition = Vector3.zero;
			m_Gem.transform.localRotation = Quaternion.Euler(0f, 90f, 270f);
			m_Gem.transform.localScale = Vector3.one * 0.9f;
			m_Gem.Setup(m_Skill);
		}

		UpdateView();
	}

	public void UpdateView()
	{
		// A learnStatus of 0 shows the lock icon. The icon sprite is also picked by skill type.
		bool isLocked = (m_Skill.learnStatus == 0);
		m_LockIcon.gameObject.SetActive(isLocked);
		m_SpriteIcon.spriteName = iconNames[m_Skill.type];
	}
	
	public void SetPrevItem(UI_UnitEnhanceTreeItem prevItem)
	{
		m_PrevItem = prevItem;
		SetPrevPoint(prevItem.transform);
		m_Gem.SetPrev(m_PrevItem.m_Skill);
		UpdateView();
	}
	
	public void SetPrevPoint(Transform point)
	{
		m_SimpleLine.m_PointEnd = point;
	}

	void Update()
	{
		// Without a linked predecessor, the node counts as open only when prevNo is 0.
		bool isPrevOpen;
		if (m_PrevItem != null)
		{
			isPrevOpen = (m_PrevItem.m_Skill.learnStatus == 2);
		}
		else if (m_Skill.prevNo == 0)
		{
			isPrevOpen = true;
		}
		else
		{
			isPrevOpen = false;
		}

		if (isPrevOpen)
		{
			// Statuses 0 and 1 draw a translucent white line with the light off. Any other status
			// draws a green line and shows openLight at palseBlight. A node that is not open gets
			// a grey line.
			if (m_Skill.learnStatus == 0
				|| m_Skill.learnStatus == 1)
			{
				m_SimpleLine.m_UITexture.color = new Color(1f,1f,1f,0.8f);
				openLight.gameObject.SetActive(false);
			}
			else
			{
				m_SimpleLine.m_UITexture.color = new Color(0f,0.75f,0f,1f);
				openLight.gameObject.SetActive(true);
				openLight.alpha = palseBlight;
			}
		}
		else
		{
			m_SimpleLine.m_UITexture.color = new Color(0.5f,0.5f,0.5f,0.8f);
			openLight.gameObject.SetActive(false);
		}
	}
	
	void OnCompleteAppear()
	{
		// The line grows to a y scale of 1 over 0.5 s. OnCompleteLineAppear then sets its whole
		// scale to one.
		iTween.ScaleTo(m_SimpleLine.gameObject, iTween.Hash("y", 1f, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteLineAppear", "oncompletetarget", gameObject));
	}

	void OnCompleteLineAppear()
	{
		m_SimpleLine.transform.localScale = Vector3.one;
	}
	
	void OnButton(GameObject buttonObj)
	{
		// Every button name falls to default, so any press passes this node to m_OnClick.
		switch (buttonObj.name)
		{
		default:
			if (m_OnClick != null)
			{
				m_OnClick(this);
			}
			break;
		}
	}
	
	public UI_UnitEnhanceTreeMenu.MenuType GetMenuType()
	{
		// Types 1 and 3 give Parameter, 2 gives StatusBlock and 4–6 give Skill. Type 0 and any
		// other value stay Unknown.
		UI_UnitEnhanceTreeMenu.MenuType type = UI_UnitEnhanceTreeMenu.MenuType.Unknown;
		
		if (m_Skill.type == 1
			|| m_Skill.type == 3)
		{
			type = UI_UnitEnhanceTreeMenu.MenuType.Parameter;
		}
		else if (m_Skill.type == 2)
		{
			type = UI_UnitEnhanceTreeMenu.MenuType.StatusBlock;
		}
		else if (m_Skill.type == 4
				|| m_Skill.type == 5
				|| m_Skill.type == 6)
		{
			type = UI_UnitEnhanceTreeMenu.MenuType.Skill;
		}
		return type;
	}

	protected void OnDestroy()
	{
		if (m_Gem!=null)
		{
			Destroy(m_Gem);
			m_Gem = null;
		}
	}

	public void SetDistancePalse(float rate)
	{
		// The node's distance from its parent origin on the x–z plane is compared with rate and
		// scaled by 512. For example, a position of (300, 0, 400) gives 500; with a rate of 244,
		// |256|/512 = 0.5, so palseBlight becomes 0.1 and the gem gets 0.5.
		float 原点からの距離 = Mathf.Sqrt(transform.localPosition.x*transform.localPosition.x+transform.localPosition.z*transform.localPosition.z);
		float デカイ奴をハイライト = Mathf.Abs(原点からの距離-rate) / 512.0f;

		palseBlight = デカイ奴をハイライト*0.2f;
		m_Gem.SetPalse(デカイ奴をハイライト);
	}

	public UITexture openLight;
	/// <summary>
	/// Set by SetDistancePalse and read by Update as openLight's alpha.
	/// </summary>
	float palseBlight;
}
