/*
 * The host's part, as Unity would play it: what each scene holds, what the game's prefabs hold
 * beyond their blank placeholders (the editor's data that their scripts read), booting, taps and
 * the printed screen. The example program and the tests share it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
	static readonly string[] CommonManagers = {
		"SceneManager", "GlobalDataManager", "NetworkManager", "MessageManager", "TimeManager",
		"ResourceManager", "SoundManager", "EffectManager", "NotificationManager",
		"CoopManager", "ShopReceiver", "GraphicsManager", "ValnetixWebSocket",
	};

	static readonly string[] SceneManagers = { "UIManager", "TransitionManager", "CharacterManager" };

	// the scenes the example holds (registered below) and boots when named
	public static readonly SceneManager.Scene[] Scenes = { SceneManager.Scene.OutGame, SceneManager.Scene.InGame, SceneManager.Scene.ActionEditor, SceneManager.Scene.EmptyScene };

	static bool s_Registered;

	// registers the scenes and the prefabs' contents with the engine (once a process)
	public static void Register()
	{
		if (s_Registered) return;
		s_Registered = true;
		// the town's prefabs (HostTown.cs)
		HostTown.Register();
		// the items', shops', presents' and gacha's prefabs (HostShop.cs)
		HostShop.Register();

		Engine.RegisterScene("Common", () => { GameObject root = Root("Common"); root.AddComponent<CommonRoot>(); foreach (string m in CommonManagers) Put(root, m); });
		Engine.RegisterScene("OutGame", () => { GameObject root = Scene(SceneManager.Scene.OutGame);
			// the managers of a content scene's screens, characters and fades (InGame makes its own)
			foreach (string m in SceneManagers) Put(root, m);
			Put(root, "OutGameManager").AddComponent<Camera>();
			// the out-game's managers beside it: cut scenes (Dream, Intro, town) and the area screen's assets
			Put(root, "CutSceneManager"); Put(root, "AreaManager");
			// and of its 3D view (InGame, too, makes its own of each: Singleton<X>.I must find that one there)
			Put(root, "CameraManager"); });
		Engine.RegisterScene("InGame", () => Put(Scene(SceneManager.Scene.InGame), "InGameManager"));
		Engine.RegisterScene("ActionEditor", () => { GameObject root = Scene(SceneManager.Scene.ActionEditor); foreach (string m in SceneManagers) Put(root, m); Put(root, "ActionEditor"); Put(root, "CameraManager");
			// the editor's floor, which the test enemy stands on (its top at y = 0)
			BoxCollider floor = Child(root, "Floor").AddComponent<BoxCollider>(); floor.size = new Vector3(100f, 1f, 100f); floor.center = new Vector3(0f, -0.5f, 0f); });
		Engine.RegisterScene("EmptyScene", () => Put(Root("EmptyScene"), "EmptyScene"));

		// UI_Common: its ten object layers; the hint's label and picture sit in the hint window, the
		// download's label, progress and gauge in its window, the line dialog's text in the line dialog (hiding a window hides them)
		Engine.RegisterPrefab("UI/Prefabs/UI_Common", prefab => {
			UI_Common common = prefab.GetComponent<UI_Common>();
			for (int i = 0; i < (int)UI_Common.Layer.Max; i++) common.m_ObjectLayer.Add(Child(prefab, "Layer" + i));
			foreach (string part in new[] { "m_LabelHint", "m_TextureHint" }) Field<Component>(common, part).transform.parent = Field<UISprite>(common, "m_WindowHint").transform;
			Field<UILabel>(common, "m_LineDialogText").transform.parent = common.m_LineDialog.transform;
			UI_Common.DownloadingInfo download = Field<UI_Common.DownloadingInfo>(common, "m_DownloadingInfo");
			foreach (Component part in new Component[] { download.m_LabelMessage, download.m_LabelProgress, download.m_SpriteParts, download.m_SpriteGauge }) part.transform.parent = download.m_SpriteBG.transform;
		});
		// UI_Dialog: its anchor carries the open and the close tween (idle until played); the close tween, when finished, calls OnCloseComplete
		Engine.RegisterPrefab("UI/Prefabs/UI_Dialog", prefab => {
			GameObject anchor = prefab.transform.Find("m_AnchorObject").gameObject;
			anchor.AddComponent<TweenAlpha>().enabled = false;
			TweenAlpha close = anchor.AddComponent<TweenAlpha>();
			close.enabled = false;
			close.onFinished.Add(new EventDelegate(prefab.GetComponent<UI_Dialog>(), "OnCloseComplete"));
		});
		// UIManager (OutGame's, and InGame's own from Common/Prefabs/UIManager): the HP bars object carries
		// its panel; the root, and the UI camera's panel, over which the battle's logs move in
		foreach (string path in new[] { "UIManager", "Common/Prefabs/UIManager" })
			Engine.RegisterPrefab(path, prefab => {
				prefab.transform.Find("uiHpBars").gameObject.AddComponent<UIPanel>();
				prefab.AddComponent<UIRoot>();
				prefab.transform.Find("m_UICamera").gameObject.AddComponent<UIPanel>();
			});
		// InGameManager: its field camera (a Camera with the FieldCamera) holds the backup camera of the emergency dodge
		Engine.RegisterPrefab("InGameManager", prefab => {
			GameObject fieldCamera = prefab.transform.Find("fieldCamera").gameObject;
			fieldCamera.AddComponent<Camera>();
			Child(fieldCamera, "FieldCameraBackup").AddComponent<Camera>();
		});
		// CameraManager: the 3D camera carries the field camera
		Engine.RegisterPrefab("CameraManager", prefab => prefab.transform.Find("_root3D").gameObject.AddComponent<FieldCamera>());
		// UI_Friend: the friend's detail (name, rank, comment, follow and unfollow) sits in its detail group
		Engine.RegisterPrefab("UI/Prefabs/UI_Friend", prefab => {
			Transform group = prefab.transform.Find("m_GroupDetail");
			foreach (string part in new[] { "m_LabelDetailName", "m_LabelDetailRank", "m_LabelDetailComment", "m_ButtonFollow", "m_ButtonUnfollow" }) prefab.transform.Find(part).parent = group;
		});
		// the friend and message lists: their item prefabs
		Engine.RegisterPrefab("UI/Prefabs/UI_FriendList", prefab => {
			UI_FriendList list = prefab.GetComponent<UI_FriendList>();
			Serialize(list, "m_ItemPrefab", Resources.Load("UI/Prefabs/UI_FriendListItem"));
			Serialize(list, "m_ItemSearchPrefab", Resources.Load("UI/Prefabs/UI_FriendListItem"));
		});
		Engine.RegisterPrefab("UI/Prefabs/UI_FriendMessageList", prefab => {
			UI_FriendMessageList list = prefab.GetComponent<UI_FriendMessageList>();
			Serialize(list, "m_ItemPrefab", Resources.Load("UI/Prefabs/UI_FriendMessageListItem"));
			Serialize(list, "m_FriendItemPrefab", Resources.Load("UI/Prefabs/UI_FriendMessageListItem"));
		});
		// UI_Talk: each emotion mark (left, centre, right) holds one mark per emotion, in UI_Talk.EmoType order (NONE has none)
		Engine.RegisterPrefab("UI/Prefabs/UI_Talk", prefab => {
			foreach (string side in new[] { "m_EmoItemL", "m_EmoItemC", "m_EmoItemR" })
			{
				GameObject item = prefab.transform.Find(side).gameObject;
				List<GameObject> marks = new List<GameObject> { null };
				for (UI_Talk.EmoType emotion = UI_Talk.EmoType.SURPRISE; emotion < UI_Talk.EmoType.MAX; emotion++) marks.Add(Child(item, emotion.ToString()));
				Serialize(item.GetComponent<UI_TalkEmoItem>(), "m_Emotions", marks);
			}
		});
		// the talk's balloons of the other talk types (UI_Talk's TALK loads UI_TalkListItem<type>): a UI_TalkListItem of that type
		foreach (UI_Talk.TalkType type in new[] { UI_Talk.TalkType.MONOLOGUE, UI_Talk.TalkType.STRONG, UI_Talk.TalkType.SHOUT, UI_Talk.TalkType.WHISPER })
		{
			Engine.RegisterPrefab("UI/Prefabs/UI_TalkListItem" + type, prefab => ((UI_TalkListItem)Engine.AddPrefabComponent(prefab, typeof(UI_TalkListItem))).mTalkType = type);
		}
		// prefabs named other than their script
		// the battle's field: its ground (the map chips' mesh colliders are art, not here) is a box the characters stand on
		Engine.RegisterPrefab("Common/Prefabs/FieldModel", prefab => {
			GameObject ground = Child(prefab, "Ground");
			ground.layer = LayerMask.NameToLayer("Stage");
			BoxCollider box = ground.AddComponent<BoxCollider>();
			box.size = new Vector3(200f, 1f, 200f);
			box.center = new Vector3(0f, -0.5f, 0f);
		});
		// the battle's pause menu: the sub-missions' three labels and the three separators
		Engine.RegisterPrefab("UI/Prefabs/UI_InGamePauseMenu", prefab => {
			UI_InGamePauseMenu menu = prefab.GetComponent<UI_InGamePauseMenu>();
			for (int i = 0; i < 3; i++)
			{
				Field<UILabel[]>(menu, "subMissions")[i] = Child(prefab, "subMission" + i).AddComponent<UILabel>();
				Field<UISprite[]>(menu, "separators")[i] = Child(prefab, "separator" + i).AddComponent<UISprite>();
			}
		});
		// the quest's result screen: four affection slots and four party slots, eight drop frames with
		// their counts, the sub-missions' three stars
		Engine.RegisterPrefab("UI/Prefabs/UI_Result", prefab => {
			UI_Result result = prefab.GetComponent<UI_Result>();
			for (int i = 0; i < 4; i++)
			{
				Field<List<UI_ResultLoveListItem>>(result, "m_ResultLoveListItems").Add((UI_ResultLoveListItem)Engine.AddPrefabComponent(Child(prefab, "Love" + i), typeof(UI_ResultLoveListItem)));
				Field<List<GameObject>>(result, "m_ResultCharaListItemParents").Add(Child(prefab, "Chara" + i));
			}
			for (int i = 0; i < 8; i++)
			{
				Field<List<UITexture>>(result, "m_TextureCards").Add(Child(prefab, "Drop" + i).AddComponent<UITexture>());
				Field<List<UILabel>>(result, "m_LabelDropNums").Add(Child(prefab, "DropNum" + i).AddComponent<UILabel>());
			}
			for (int i = 0; i < 3; i++)
			{
				Field<List<UISprite>>(result, "m_SpriteStars").Add(Child(prefab, "Star" + i).AddComponent<UISprite>());
				Field<List<UISprite>>(result, "m_SpriteStarsShines").Add(Child(prefab, "StarShine" + i).AddComponent<UISprite>());
				Field<List<UILabel>>(result, "m_LabelStars").Add(Child(prefab, "StarLabel" + i).AddComponent<UILabel>());
			}
		});
		// a character's shadow
		Engine.RegisterPrefab("Common/Prefabs/Shadow", prefab => prefab.AddComponent<CircleShadow>());
		// the player models (the cards' of the server stand-in): the bones the battle finds by name
		foreach (int model in new[] { 10100000, 10200000, 10300000, 10400000, 10500000, 10600000 })
			Engine.RegisterPrefab("Character/Prefabs/Player/ply_" + model.ToString("00000000"), prefab => {
				GameObject root = Child(prefab, "Root");
				foreach (string bone in new[] { "Head", "Foot_R", "Foot_L", "WepPos_R", "WepPos_L" }) Child(root, bone);
			});
		// the monster model (the server stand-in's slime): the bones its scripts find by name
		Engine.RegisterPrefab("Character/Prefabs/Monster/mns_00000001", prefab => Child(Child(prefab, "Root"), "Status_pos"));
		// the battle's HUD (for the right or the left hand): its minimap is drawn on a texture; the
		// party's faces are buttons (a tap on a member's face switches to it), so is the pause button
		foreach (string hand in new[] { "Right", "Left" })
			Engine.RegisterPrefab("UI/Prefabs/UI_InGame_" + hand, prefab => {
				UI_InGame ui = (UI_InGame)Engine.AddPrefabComponent(prefab, typeof(UI_InGame));
				ui.isLeft = hand == "Left";
				ui.MiniMap.gameObject.AddComponent<UITexture>();
				ui.chainLogo.gameObject.AddComponent<UISprite>();
				foreach (UI_InGameCharacter member in new UI_InGameCharacter[] { ui.uiInGamePlayer, ui.uiInGameHelper })
				{
					GameObject face = member.icon.chara.gameObject;
					face.AddComponent<UIButton>();
					face.AddComponent<UIButtonScale>();
					UIButtonMessage message = face.AddComponent<UIButtonMessage>();
					message.target = member.gameObject;
					message.functionName = member is UI_InGamePlayer ? "OnClickCharacter" : null;
				}
				UIButtonMessage pause = ui.pauseButton.AddComponent<UIButtonMessage>();
				pause.target = prefab;
				pause.functionName = "OnClickPause";
			});
		// the battle's logos (start, complete, failed, boss, victory): a Logo with its animation
		foreach (string logo in new[] { "logo_start", "logo_missioncomplete", "logo_missionfaild", "logo_boss", "logo_victory" })
			Engine.RegisterPrefab("Logo/Prefabs/" + logo, prefab => Engine.AddPrefabComponent(prefab, typeof(Logo)));
		// the result's boost logo: a LogoItemBoost
		Engine.RegisterPrefab("Logo/Prefabs/logo_itemboost", prefab => Engine.AddPrefabComponent(prefab, typeof(LogoItemBoost)));
		// what a fallen enemy or an opened box drops: a DropItem the player picks up
		foreach (string drop in new[] { "coins", "soul", "cards", "SphereSP", "SphereHP" })
			Engine.RegisterPrefab("Item/Prefabs/" + drop, prefab => prefab.AddComponent<DropItem>());
		Engine.RegisterPrefab("Common/Prefabs/VirtualJoyStick", prefab => Engine.AddPrefabComponent(prefab, typeof(VirtualStick)));
		// the minimap's cursors: sprites; the map they are drawn on is set when one is made
		foreach (string cursor in new[] { "UserPosCursor", "EnemyPosCursor", "GoalPosCursor", "PlacementColliderMark" })
			Engine.RegisterPrefab("MiniMap/" + cursor, prefab => {
				if (cursor.EndsWith("PosCursor") && cursor != "GoalPosCursor") Engine.AddPrefabComponent(prefab, typeof(CharaPosCursor));
				prefab.AddComponent<UISprite>();
				foreach (Component script in prefab.GetComponents<MonoBehaviour>())
				{
					FieldInfo map = script.GetType().GetField("parentMap");
					if (map == null) continue;
					Object.DestroyImmediate(((Component)map.GetValue(script)).gameObject, true);
					map.SetValue(script, null);
				}
			});
		// the example battle's placement objects (Data/PlacementObject.bytes names their scripts), on the stage
		// objects' layer: the treasure boxes of rarity 0-2 and the pot stand solid, the poison mushroom
		// hurts what touches its sphere, the switch and the door animate their state
		for (int rarity = 1; rarity <= 3; rarity++)
			Engine.RegisterPrefab("PlacementObject/Prefabs/obj_0000000" + rarity, prefab => PlacementPrefab(prefab).AddComponent<BoxCollider>());
		Engine.RegisterPrefab("PlacementObject/Prefabs/obj_00010001", prefab => {
			PlacementPrefab(prefab).AddComponent<BoxCollider>();
			prefab.AddComponent<DynamicGridObstacle>();
		});
		Engine.RegisterPrefab("PlacementObject/Prefabs/obj_00010002", prefab => PlacementPrefab(prefab).AddComponent<SphereCollider>().isTrigger = true);
		Engine.RegisterPrefab("PlacementObject/Prefabs/obj_00010003", prefab => PlacementPrefab(prefab).AddComponent<Animator>());
		Engine.RegisterPrefab("PlacementObject/Prefabs/obj_00010004", prefab => {
			PlacementPrefab(prefab).AddComponent<Animator>();
			prefab.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 0.5f);
		});
		Engine.RegisterPrefab("OutGame/Portal/Portal", prefab => prefab.AddComponent<UI_PortalCounter>());
		// the portal: its menus lie closed until it opens one (their Awake reads the owner it sets first);
		// the room menu's four player slots; its emotion menu has no battle screen (the battle's sets it);
		// its decide, cancel, change-character and change-weapon buttons send their handlers to it
		Engine.RegisterPrefab("UI/Prefabs/UI_Portal", prefab => {
			foreach (string menu in new[] { "topMenu", "questMenu", "selectMenu", "searchNumMenu", "roomMenu" }) prefab.transform.Find(menu).gameObject.SetActive(false);
			UI_PortalRoomMenu room = prefab.transform.Find("roomMenu").GetComponent<UI_PortalRoomMenu>();
			UI_PortalPlayer[] slots = new UI_PortalPlayer[4];
			for (int i = 0; i < slots.Length; i++) slots[i] = (UI_PortalPlayer)Engine.AddPrefabComponent(Child(room.gameObject, "Slot" + i), typeof(UI_PortalPlayer));
			Serialize(room, "slotObjects", slots);
			Unset(Field<UI_EmotionMenu>(room, "emotionMenu"), "inGameUI");
			foreach (string[] button in new[] { new[] { "decideButton", "OnButtonDecide" }, new[] { "cancelButton", "OnButtonCancel" }, new[] { "changeCharacterButton", "OnButtonCharaChange" }, new[] { "changeWeaponButton", "OnButtonEquip" } })
			{
				UIButtonMessage message = Field<UIButton>(room, button[0]).gameObject.AddComponent<UIButtonMessage>();
				message.target = room.gameObject;
				message.functionName = button[1];
			}
		});
		// the soul board: its nodes' list scrolls, its four limit-break gems and the four background circles; the menu (made by Open) is not in it
		Engine.RegisterPrefab("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree", prefab => {
			UI_UnitEnhanceTree tree = prefab.GetComponent<UI_UnitEnhanceTree>();
			Unset(tree, "m_Menu", "m_uiScrollView");
			tree.m_uiScrollView = Field<UIPanel>(tree, "m_ItemList").gameObject.AddComponent<UIScrollView>();
			for (int i = 0; i < tree.limitBreakGems.Length; i++) tree.limitBreakGems[i] = Child(prefab, "LimitBreakGem" + i).AddComponent<LimitBreakGem>();
			for (int i = 0; i < tree.bgCircles.Length; i++) tree.bgCircles[i] = Child(prefab, "bgCircle" + i).AddComponent<UITexture>();
		});
		// the soul board's menu: its three windows (parameters, status blocks, skills; six lines each) and the limit-break
		// button's four stars, which point back at the menu; the character and the details are made when it runs
		Engine.RegisterPrefab("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeMenu", prefab => {
			UI_UnitEnhanceTreeMenu menu = prefab.GetComponent<UI_UnitEnhanceTreeMenu>();
			Unset(menu, "m_Character", "m_UI_UnitEnhanceDetail", "m_UI_UnitEnhanceLimitBreakDetail", "levelUpLogo");
			Unset(menu.limitBreakButton, "menu");
			menu.limitBreakButton.menu = menu;
			for (int i = 0; i < 4; i++) menu.limitBreakButton.stars.Add(Child(menu.limitBreakButton.gameObject, "star" + i).AddComponent<UITexture>());
			foreach (Type type in new[] { typeof(UI_UnitEnhanceTreeMenuParameterWindow), typeof(UI_UnitEnhanceTreeMenuStatusBlockWindow), typeof(UI_UnitEnhanceTreeMenuSkillWindow) })
			{
				UI_UnitEnhanceTreeMenuWindowBase window = (UI_UnitEnhanceTreeMenuWindowBase)Engine.AddPrefabComponent(Child(prefab, type.Name), type);
				Unset(window, "parentMenu");
				window.parentMenu = menu;
				for (int i = 0; i < 6; i++) window.parameters.Add((UI_UnitEnhanceTreeMenuParameter)Engine.AddPrefabComponent(Child(window.gameObject, "parameter" + i), typeof(UI_UnitEnhanceTreeMenuParameter)));
				menu.menus.Add(window);
			}
		});
		// a node of the soul board (a button) and its label: what they point at is set when the board is built
		Engine.RegisterPrefab("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItem", prefab => {
			Unset(prefab.GetComponent<UI_UnitEnhanceTreeItem>(), "m_Label", "m_Gem", "m_GemStone", "parentCamera", "m_PrevItem", "m_ParentTree");
			prefab.AddComponent<UIButtonMessage>().functionName = "OnButton";
		});
		Engine.RegisterPrefab("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItemLabel", prefab => Unset(prefab.GetComponent<UI_UnitEnhanceTreeItemLabel>(), "parentCamera", "parent"));
		// a node's detail: its three rune slots
		Engine.RegisterPrefab("UI/Prefabs/SoulBoard/UI_UnitEnhanceDetail", prefab => {
			UI_UnitEnhanceDetail detail = prefab.GetComponent<UI_UnitEnhanceDetail>();
			Unset(detail, "treeItem", "panel");
			for (int i = 0; i < 3; i++) Field<List<UI_UnitEnhanceDetailRune>>(detail, "runes").Add((UI_UnitEnhanceDetailRune)Engine.AddPrefabComponent(Child(prefab, "rune" + i), typeof(UI_UnitEnhanceDetailRune)));
		});
		// the limit break's detail: its four stars, and the rune button (copied for each cost, with its button message) that points at the detail
		Engine.RegisterPrefab("UI/Prefabs/SoulBoard/UI_UnitEnhanceLimitBreakDetail", prefab => {
			UI_UnitEnhanceLimitBreakDetail detail = prefab.GetComponent<UI_UnitEnhanceLimitBreakDetail>();
			for (int i = 0; i < 4; i++) Field<List<UITexture>>(detail, "stars").Add(Child(prefab, "star" + i).AddComponent<UITexture>());
			UI_UnitEnhanceLimitBreakRuneButton rune = Field<UI_UnitEnhanceLimitBreakRuneButton>(detail, "m_LimitBreakRuneButton");
			Unset(rune, "detail");
			rune.detail = detail;
			rune.gameObject.AddComponent<UIButtonMessage>();
		});
		// the evolution's scene (named other than its script): the card's and the frame's materials
		Engine.RegisterPrefab("OutGame/CharaEvolu/CharaEvolu", prefab => {
			UI_CharaEvoluActing acting = (UI_CharaEvoluActing)Engine.AddPrefabComponent(prefab, typeof(UI_CharaEvoluActing));
			Serialize(acting, "cardMaterial", new Material(Shader.Find("Diffuse")));
			Serialize(acting, "frameMaterial", new Material(Shader.Find("Diffuse")));
		});
		// the unit detail: its parameter window (a sprite) with the six stat rows and the helper's six values
		Engine.RegisterPrefab("UI/Prefabs/UI_UnitDetail", prefab => {
			UI_UnitDetailParameterWindow window = Field<UI_UnitDetailParameterWindow>(prefab.GetComponent<UI_UnitDetail>(), "m_ParameterWindow");
			window.gameObject.AddComponent<UISprite>();
			UI_UnitDetailParameterItem[] rows = Field<UI_UnitDetailParameterItem[]>(window, "parameters");
			UILabel[] values = Field<UILabel[]>(window, "helperValues");
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i] = (UI_UnitDetailParameterItem)Engine.AddPrefabComponent(Child(window.gameObject, "parameter" + i), typeof(UI_UnitDetailParameterItem));
				values[i] = Child(window.gameObject, "helperValue" + i).AddComponent<UILabel>();
			}
		});
		// the party slots' unit items (named other than their script)
		foreach (string item in new[] { "UI/Prefabs/UI_UnitListItemMM", "UI/Prefabs/UI_UnitListItemM", "UI/Prefabs/UI_UnitListItemMP" }) Engine.RegisterPrefab(item, prefab => Engine.AddPrefabComponent(prefab, typeof(UI_UnitListItem)));
		// the inn's unit lists: the party's four slots (the slot, the unit's place in it, the empty mark Empty0-3);
		// the coop list's one slot (the player's own unit in the room)
		foreach (string list in new[] { "UI/Prefabs/UI_UnitEditList", "UI/Prefabs/UI_UnitSellList", "UI/Prefabs/UI_UnitCoopList" })
		{
			Engine.RegisterPrefab(list, prefab => {
				UI_UnitSelectList select = prefab.GetComponent<UI_UnitSelectList>();
				for (int i = 0; i < (select is UI_UnitCoopList ? 1 : 4); i++)
				{
					GameObject slot = Child(prefab, "Slot" + i);
					Field<List<GameObject>>(select, "m_SlotItems").Add(slot);
					Field<List<GameObject>>(select, "m_SlotUnits").Add(Child(slot, "Unit"));
					select.m_SelectEmptyItems.Add(Child(slot, "Empty" + i));
				}
			});
		}
		// the weapon shop's details (named other than their script); the evolution's shows three material slots
		Engine.RegisterPrefab("UI/Prefabs/UI_WeaponEnhanceDetail", prefab => Engine.AddPrefabComponent(prefab, typeof(UI_WeaponDetail)));
		Engine.RegisterPrefab("UI/Prefabs/UI_WeaponEvolutionDetail", prefab => {
			UI_WeaponDetail detail = (UI_WeaponDetail)Engine.AddPrefabComponent(prefab, typeof(UI_WeaponDetail));
			for (int i = 0; i < 3; i++)
			{
				GameObject slot = Child(prefab, "CostItem" + i);
				Field<List<UI_WeaponDetail.ViewCostItem>>(detail, "m_ViewCostItems").Add(new UI_WeaponDetail.ViewCostItem {
					m_ObjRoot = slot, m_TextureImage = Child(slot, "Image").AddComponent<UITexture>(), m_LabelNum = Child(slot, "Num").AddComponent<UILabel>(),
					m_spriteOverlay = Child(slot, "Overlay").AddComponent<UISprite>(), m_LabelNumOwn = Child(slot, "NumOwn").AddComponent<UILabel>(),
					m_TweenColorTitle = slot.AddComponent<TweenColor>(), m_TweenColorNum = slot.AddComponent<TweenColor>(),
				});
			}
		});
		Engine.RegisterPrefab("UI/Prefabs/UI_WeaponEditListEq", prefab => Engine.AddPrefabComponent(prefab, typeof(UI_WeaponEditList)));
		// the weapon shop: the parents of the result's weapon, one a weapon type
		Engine.RegisterPrefab("OutGame/WeaponShop/weaponshop", prefab => {
			UI_WeaponShop shop = (UI_WeaponShop)Engine.AddPrefabComponent(prefab, typeof(UI_WeaponShop));
			for (int i = 0; i < 6; i++) Field<List<GameObject>>(shop, "m_ParentOutputWeapons").Add(Child(prefab, "OutputWeapon" + i));
		});
		Engine.RegisterPrefab("OutGame/MyRoom/myroom", prefab => {
			for (int i = 0; i < 2; i++) Child(prefab, "Camera" + i).AddComponent<Camera>();
		});
		// the login bonus (its camera among the parts)
		Engine.RegisterPrefab("OutGame/DailyBonus/DailyBonus", prefab => Engine.AddPrefabComponent(prefab, typeof(UI_DailyBonus)));
		// the area map: its walking character stands idle (no script here gives it a unit to show), its
		// render-texture camera carries the blur, the location page has the render texture that the
		// location's camera draws into, the pages' backgrounds are UI_CommonBG textures
		Engine.RegisterPrefab("UI/Prefabs/UI_Area", prefab => {
			UI_Area area = prefab.GetComponent<UI_Area>();
			area.m_MapInfo.m_Character.gameObject.SetActive(false);
			area.m_MapInfo.m_3DCameraRenderTexture.gameObject.AddComponent<BlurEffect>();
			area.m_LocationInfo.m_RenderTexture = new RenderTexture(512, 512, 16);
			foreach (GameObject bg in new[] { area.m_EventSelectInfo.CommonBG, area.m_LocationInfo.CommonBG, area.m_FriendInfo.CommonBG, area.m_DeckInfo.CommonBG })
			{
				bg.AddComponent<UITexture>();
				Engine.AddPrefabComponent(bg, typeof(UI_CommonBG));
			}
			// the event place's advertisement picture; the map's event banner, whose button sends the tap to it
			area.m_EventSelectInfo.m_TextureAdvertiseBG.Add(Child(prefab, "m_TextureAdvertiseBG").AddComponent<UITexture>());
			GameObject banner = Child(area.m_MapInfo.m_EventBanner.gameObject, "Button EventBanner");
			banner.AddComponent<UIButton>();
			UIButtonMessage message = banner.AddComponent<UIButtonMessage>();
			message.target = area.m_MapInfo.m_EventBanner.gameObject;
			message.functionName = "OnButton";
		});
		// the locations' scenes (of the server stand-in's locations): their background camera
		foreach (string bg in new[] { "a_bg_001", "a_bg_002", "a_bg_003" })
		{
			Engine.RegisterPrefab("Location/Prefab/" + bg, prefab => Child(prefab, "BGCamera").AddComponent<Camera>());
		}
		// the title's recommendation of a transferable account: its window's open tween
		Engine.RegisterPrefab("UI/Prefabs/UI_AdvancedRecommend", prefab => Serialize(prefab.GetComponent<UI_AdvancedRecommend>(), "openTween", Child(prefab, "openTween").AddComponent<TweenAlpha>()));
		// the ban notice: its back button and its account label (a tap writes a mail to the support) send OnButton to it
		Engine.RegisterPrefab("UI/Prefabs/UI_BAN", prefab => {
			foreach (string name in new[] { "Button Back", "Label Account" })
			{
				GameObject button = Child(prefab, name);
				button.AddComponent<UIButton>();
				UIButtonMessage message = button.AddComponent<UIButtonMessage>();
				message.target = prefab;
				message.functionName = "OnButton";
			}
		});
		// the menu's talk-read reward: closed until a reward is set up; its OK button sends OnClickOK to it
		Engine.RegisterPrefab("UI/Prefabs/UI_Menu", prefab => {
			Component reward = prefab.GetComponent<UI_Menu>().AreaTalkReadReward;
			reward.gameObject.SetActive(false);
			UIButtonMessage ok = reward.transform.Find("okButton").gameObject.AddComponent<UIButtonMessage>();
			ok.target = reward.gameObject;
			ok.functionName = "OnClickOK";
		});
		// a quest of a list: its background button sends the tap to the item
		Engine.RegisterPrefab("UI/Prefabs/UI_QuestListItem", prefab => {
			UIButtonMessage message = prefab.transform.Find("m_ButtonBG").gameObject.AddComponent<UIButtonMessage>();
			message.target = prefab;
			message.functionName = "OnButton";
		});
		// a quest's helper in the helper list
		Engine.RegisterPrefab("UI/Prefabs/UI_FriendListItemQuest", prefab => Engine.AddPrefabComponent(prefab, typeof(UI_FriendListItem)));
		// the area map's location icons (the event's icon too is a UI_AreaLocation): their sprite and texture are buttons
		foreach (string location in new[] { "UI/Prefabs/UI_AreaLocation", "UI/Prefabs/UI_AreaLocationEvent" })
		{
			Engine.RegisterPrefab(location, prefab => {
				if (prefab.GetComponent<UI_AreaLocation>() == null) Engine.AddPrefabComponent(prefab, typeof(UI_AreaLocation));
				foreach (string part in new[] { "m_UISprite", "m_UITexture" }) prefab.transform.Find(part).gameObject.AddComponent<UIButton>();
			});
		}
		Engine.RegisterPrefab("OutGame/Titleback/Titleback", prefab => {
			UI_TitleBack back = prefab.AddComponent<UI_TitleBack>();
			Serialize(back, "m_AnimationBG", Child(prefab, "m_AnimationBG").AddComponent<Animation>());
			Serialize(back, "m_AnimatorLogo", Child(prefab, "m_AnimatorLogo").AddComponent<Animator>());
			Serialize(back, "logoObject", Child(prefab, "logoObject"));
		});
	}

	// boots the game as Unity does when the given scene is played: its BootSceneChecker brings up Common
	public static void Boot(SceneManager.Scene scene = SceneManager.Scene.OutGame)
	{
		Register();
		Application.LoadLevel(scene.ToString());
	}

	static GameObject Root(string name)
	{
		GameObject root = new GameObject(name);
		root.tag = "SceneObject";
		return root;
	}

	// a content scene's root, with the BootSceneChecker that names the scene
	static GameObject Scene(SceneManager.Scene scene)
	{
		GameObject root = Root(scene.ToString());
		Serialize(root.AddComponent<BootSceneChecker>(), "m_BootScene", scene);
		return root;
	}

	static GameObject Put(GameObject root, string type)
	{
		GameObject go = (GameObject)Object.Instantiate(Resources.Load(type));
		go.name = type;
		go.transform.parent = root.transform;
		return go;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject PlacementPrefab(GameObject prefab)
	{
		prefab.layer = LayerMask.NameToLayer("StageObject");
		return prefab;
	}

	static void Serialize(object component, string field, object value)
	{
		component.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
	}

	static T Field<T>(object component, string field)
	{
		return (T)component.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);
	}

	// fields that the prefab leaves empty (its script fills them when it runs): their placeholder children go
	internal static void Unset(Component component, params string[] fields)
	{
		foreach (string field in fields)
		{
			FieldInfo f = component.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			Object value = f.GetValue(component) as Object;
			GameObject go = value is Component ? ((Component)value).gameObject : value as GameObject;
			if (go != null && go.transform.parent == component.transform) Object.DestroyImmediate(go, true);
			f.SetValue(component, null);
		}
	}

	// a tap on the object of that name; where the screen has no such object (its prefab's buttons
	// are not here), the button's UIButtonMessage is played: the newest live script with a handler
	// (`function`, as "Method" or "Script.Method", else OnButton or OnClick taking the button; a
	// named one may take nothing, as SendMessage reaches it) gets a button of that name.
	// NAME#N: the Nth (from 1) object of that name, or script with the handler, as the screen lists them
	// (as on a phone, the finger is mouse button 0: down for a frame, then up as the click comes; at the
	// screen's centre, the stand-in knows no button's place)
	public static bool Tap(string name, string function = null)
	{
		Vector2 centre = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
		Input.TouchDown(centre);
		Engine.Step();
		Input.TouchUp(centre);
		GameObject go = Find(name);
		if (go != null)
		{
			UICamera.Tap(go);
			return true;
		}
		int nth = Nth(ref name);
		MonoBehaviour target = null;
		MethodInfo handler = null;
		string script = function != null && function.Contains(".") ? function.Substring(0, function.LastIndexOf('.')) : null;
		if (script != null) function = function.Substring(script.Length + 1);
		foreach (MonoBehaviour behaviour in nth == 0 ? Object.FindObjectsOfType<MonoBehaviour>() : System.Linq.Enumerable.ToArray(System.Linq.Enumerable.SelectMany(Listed(), g => g.GetComponents<MonoBehaviour>())))
		{
			if (script != null && behaviour.GetType().Name != script) continue;
			foreach (string method in function != null ? new[] { function } : new[] { "OnButton", "OnClick" })
			{
				MethodInfo m = Handler(behaviour.GetType(), method, new[] { typeof(GameObject) }) ?? (function != null ? Handler(behaviour.GetType(), method, Type.EmptyTypes) : null);
				if (m != null)
				{
					target = behaviour;
					handler = m;
					break;
				}
			}
			if (target == behaviour && --nth == 0) break;
		}
		if (target == null || nth > 0) return false;
		GameObject button = Child(target.gameObject, name);
		handler.Invoke(target, handler.GetParameters().Length == 0 ? null : new object[] { button });
		Object.Destroy(button);
		return true;
	}

	// the object NAME, or with NAME#N the Nth (from 1) active object of that name as the screen lists them
	public static GameObject Find(string name)
	{
		int nth = Nth(ref name);
		return nth == 0 ? GameObject.Find(name) : System.Linq.Enumerable.ElementAtOrDefault(System.Linq.Enumerable.Where(Listed(), go => go.name == name), nth - 1);
	}

	// N of a name NAME#N (the name without it), else 0
	static int Nth(ref string name)
	{
		int mark = name.LastIndexOf('#');
		int nth;
		if (mark <= 0 || !int.TryParse(name.Substring(mark + 1), out nth) || nth < 1) return 0;
		name = name.Substring(0, mark);
		return nth;
	}

	// the active objects in the order the screen prints them (each before its children)
	static IEnumerable<GameObject> Listed(Transform t = null)
	{
		foreach (Transform child in t != null ? (System.Collections.IEnumerable)t : System.Linq.Enumerable.Select(Engine.Roots, r => r.transform))
		{
			if (!child.gameObject.activeInHierarchy) continue;
			yield return child.gameObject;
			foreach (GameObject go in Listed(child)) yield return go;
		}
	}

	static MethodInfo Handler(Type type, string name, Type[] parameters)
	{
		for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			MethodInfo m = type.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, parameters, null);
			if (m != null) return m;
		}
		return null;
	}

	// --- the battle's input, as a player's finger gives it (the touch-gesture plug-in's events) ---

	static readonly Vector2 TouchStart = new Vector2(400f, 300f);

	// the player holds the virtual stick toward a point of the field (the stick's up is the field
	// camera's forward) until the character stands within reach of it, at most maxFrames; true when there
	public static bool Walk(Vector3 point, float reach = 1f, int maxFrames = 300)
	{
		Gesture.RaiseTouchDown(TouchStart);
		bool arrived = Engine.RunUntil(() =>
		{
			Character me = CharacterManager.I.myChara;
			if (me == null) return false;
			Vector3 d = point - me.myTransform.position;
			d.y = 0f;
			if (d.magnitude <= reach) return true;
			Transform cam = StageManager.I.mainCamera.transform;
			Vector3 right = cam.right, forward = cam.forward;
			right.y = 0f;
			forward.y = 0f;
			Gesture.RaiseTouch(TouchStart + new Vector2(Vector3.Dot(d, right.normalized), Vector3.Dot(d, forward.normalized)).normalized * 200f);
			return false;
		}, maxFrames);
		Gesture.RaiseTouchUp(TouchStart);
		Engine.Run(2);
		return arrived;
	}

	// the player taps the field (at a point of the screen, in pixels): in a battle an attack (the next
	// of the combo), in the town the building there
	public static void TapField(Vector2? at = null)
	{
		Input.TouchDown(at ?? TouchStart);
		Gesture.RaiseTouchDown(at ?? TouchStart);
		Engine.Step();
		Input.TouchUp(at ?? TouchStart);
		Gesture.RaiseTouchUp(at ?? TouchStart);
		Engine.Run(2);
	}

	// the player's finger goes down at one point of the screen (in pixels), moves to another over a
	// few frames and lifts there: in the town a building in its move mode is carried so
	public static void DragField(Vector2 from, Vector2 to)
	{
		Input.TouchDown(from);
		Gesture.RaiseTouchDown(from);
		Engine.Step();
		for (int i = 1; i <= 10; i++)
		{
			Gesture.RaiseTouch(from + (to - from) * (i / 10f));
			Engine.Step();
		}
		Input.TouchUp(to);
		Gesture.RaiseTouchUp(to);
		Engine.Run(2);
	}

	// the battle's field as a person sees it: the stage's state, the characters (where, HP, state),
	// the placement objects and the drops lying there
	public static string Field()
	{
		if (!StageManager.IsValid() || StageManager.I.StateContext == null) return "";
		StringBuilder text = new StringBuilder("field (").Append(StageManager.I.StateContext.CurrentState).Append(")\n");
		foreach (Character c in CharacterManager.I.GetCharas())
		{
			if (!c.gameObject.activeInHierarchy) continue;
			Vector3 p = c.myTransform.position;
			text.AppendFormat("  {0}{1} at ({2:0.0}, {3:0.0}) HP {4}/{5} {6}\n", c == CharacterManager.I.myChara ? "(you) " : "", c.name, p.x, p.z, c.Hp, c.MaxHp,
				c.StateContext == null || c.StateContext.CurrentState == null ? "" : c.StateContext.CurrentState.GetType().Name);
		}
		foreach (StageObject o in StageManager.I.stageObjects)
		{
			if (o is PlacementObject && o != null)
				text.AppendFormat("  {0} {1} at ({2:0.0}, {3:0.0})\n", o.GetType().Name, o.name, o.myTransform.position.x, o.myTransform.position.z);
		}
		int drops = StageManager.I.dropItems.FindAll(d => d != null).Count;
		if (drops > 0) text.AppendFormat("  {0} drops lying\n", drops);
		return text.ToString();
	}

	// the active objects that a person reads: screens, buttons and labels with their text
	public static string Screen()
	{
		StringBuilder text = new StringBuilder();
		foreach (GameObject root in Engine.Roots) Print(root.transform, 0, text);
		return text.ToString();
	}

	static void Print(Transform t, int depth, StringBuilder text)
	{
		if (!t.gameObject.activeInHierarchy) return;
		UILabel label = t.GetComponent<UILabel>();
		UISlider slider = t.GetComponent<UISlider>();
		WebViewObject web = t.GetComponent<WebViewObject>();
		if (web != null && !web.visibility) web = null;
		UI_Finger finger = t.GetComponent<UI_Finger>();
		bool shown = t.parent == null || (label != null && !string.IsNullOrEmpty(label.text)) || t.GetComponent<UIButton>() != null || t.GetComponent<UIController>() != null || slider != null || web != null || finger != null;
		if (shown)
		{
			text.Append(' ', depth * 2).Append(t.name);
			// the text as the label shows it: NGUI's colour codes ([FFFFFF], [-]) are not shown
			if (label != null && !string.IsNullOrEmpty(label.text)) text.Append(": \"").Append(System.Text.RegularExpressions.Regex.Replace(label.text, @"\[([0-9a-fA-F]{6}|-)\]", "").Replace("\n", "\\n")).Append('"');
			// a slider's position, as its thumb shows it (0 to 1)
			if (slider != null) text.Append(": ").Append(slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			// a tutorial finger: what it points at
			if (finger != null && t.parent != null) text.Append(": on ").Append(t.parent.name);
			// an open web view: its URL and the page's text as it reads (no head, no tags)
			if (web != null) text.Append(": web view ").Append(web.url).Append(" \"").Append(web.page == null ? "(loading)" : System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(web.page, @"(?s)<head>.*</head>|<[^>]*>", " "), @"\s+", " ").Trim()).Append('"');
			text.Append('\n');
			depth++;
		}
		foreach (Transform child in t) Print(child, depth, text);
	}
}
