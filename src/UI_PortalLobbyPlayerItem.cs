/*
 * Fills a joined player's card with name, level, class, ready mark, weapon and rarity stars, then
 * shows the player's 3D model under charaBase. Setup writes the labels at once and starts a
 * coroutine that rebuilds the model only when no unit is cached or the equipment ids changed. The
 * model is stored in CoopManager's slot for this client and, for the local client, as
 * CharacterManager's own character. DestroyCharacter undoes the slot entry, and Close stops the
 * coroutines before tearing the model down.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class UI_PortalLobbyPlayerItem : MonoBehaviour
{
	#region Variables
	[SerializeField] private UILabel lvLabel;
	[SerializeField] private List<UISprite> starSprites;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UISprite weaponSprite;
	[SerializeField] private UILabel rankLabel;
	[SerializeField] private UILabel classLabel;
	[SerializeField] private GameObject charaBase;
	[SerializeField] private UISprite readyIcon;

	private CoopManager.ClientInfo	clientInfo;
	public  UI_PortalPlayer			Owner { get; set; }
	private Player					PlayerObject;
	private UnitModel.Param			UnitParam;  

	#endregion

	public void Setup(CoopManager.ClientInfo info)
	{
		this.clientInfo = info;
		nameLabel.text = clientInfo.userName;
		rankLabel.text = clientInfo.level.ToString();
		classLabel.text = clientInfo.bpName;

		this.readyIcon.gameObject.SetActive(clientInfo.status == CoopManager.ClientStatus.READY);
		lvLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + " " + clientInfo.card.level;
		weaponSprite.spriteName = clientInfo.UnitParam.Weapon.GetSpriteElmName();

		// Pairs each star sprite with its index: with rarity 3 and five sprites, sprites 0 to 2
		// show and 3 to 4 hide, and all get the same rarity sprite name.
		foreach ( var pair in starSprites.Select((v, i)=>new {v, i}) )
		{
			pair.v.gameObject.SetActive(pair.i < clientInfo.card.rarity);
			pair.v.spriteName = clientInfo.card.GetRaritySpriteName();
		}

		// Started by name so Close can stop it with StopCoroutine using the same string.
		StartCoroutine("SetupImp");
	}
	private IEnumerator SetupImp()
	{
		// 必要であればキャラクターの生成
		if (ShouldCreateCharacter())
		{
			yield return StartCoroutine("CreateCharacter");
		}
	}

	private IEnumerator CreateCharacter()
	{ 
		// Removes any earlier model first, which also clears UnitParam and the slot entry.
		DestroyCharacter();

		// Cached before loading so ShouldCreateCharacter can compare the next Setup against it.
		UnitParam = clientInfo.UnitParam; 
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnit(UnitParam));
		// Spawned at the origin on the named UI layer, then attached and placed under charaBase
		// below.
		PlayerObject = Singleton<CharacterManager>.I.PopOutGameCharacter(UnitParam, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("WCAT_UI"));
		
		PlayerObject.transform.parent = charaBase.transform;
		PlayerObject.transform.localPosition = new Vector3(0f, 0f, -50f); 
		PlayerObject.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
		PlayerObject.transform.localScale = new Vector3(240f, 240f, 240f);
		
		PlayerObject.TargetRotate = Quaternion.AngleAxis(180f, Vector3.up);
		// Trigger capsule 1 unit high with radius 0.2, centred at y 0.5 so it spans y 0 to 1 in
		// the model's local space.
		CapsuleCollider cc = PlayerObject.gameObject.AddComponent<CapsuleCollider>();
		cc.isTrigger = true;
		cc.height = 1f;
		cc.radius = 0.2f;
		cc.center = new Vector3(0, 0.5f, 0);
		
		Singleton<CoopManager>.I.SlotList[clientInfo.slotIndex].lobbyPlayer = PlayerObject;
		
		// ローカルプレイヤーか
		if (Singleton<CoopManager>.I.IsLocalClient(clientInfo))
		{
			Singleton<CharacterManager>.I.myChara = PlayerObject;
		}
	}
	
	private void DestroyCharacter()
	{
		if (null != PlayerObject)
		{
			Singleton<CharacterManager>.I.DePopCharacter(PlayerObject); 
			// The slot entry is reset only while CoopManager is still valid.
			if (Singleton<CoopManager>.IsValid())
			{
				Singleton<CoopManager>.I.SlotList[clientInfo.slotIndex].lobbyPlayer = null;
			}
			PlayerObject = null;
			UnitParam = null;
		}
	}

	public void Close()
	{
		StopCoroutine("CreateCharacter");
		StopCoroutine("SetupImp");

		DestroyCharacter();
		UnitParam = null;
	}


	private bool ShouldCreateCharacter()
	{
		// True on first setup or when either equipment id differs, so a repeat Setup with the same
		// gear keeps the existing model.
		return UnitParam == null 
			|| UnitParam.ueId != clientInfo.equipment.eid
			|| UnitParam.uwId != clientInfo.equipment.uwid;
	}
}
