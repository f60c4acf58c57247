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
		"SceneManager", "GlobalDataManager", "UIManager", "NetworkManager", "MessageManager", "TimeManager",
		"TransitionManager", "ResourceManager", "SoundManager", "EffectManager", "NotificationManager",
		"CoopManager", "ShopReceiver", "GraphicsManager", "CharacterManager", "ValnetixWebSocket",
	};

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
		Engine.RegisterScene("OutGame", () => { GameObject root = Scene(SceneManager.Scene.OutGame); GameObject go = Put(root, "OutGameManager"); go.AddComponent<Camera>();
			// the out-game's managers beside it: cut scenes (Dream, Intro, town) and the area screen's assets
			Put(root, "CutSceneManager"); Put(root, "AreaManager");
			// the camera manager of the scene's 3D view: each content scene holds its own (InGame makes its own; Singleton<CameraManager>.I must find that one there)
			Put(root, "CameraManager"); });
		Engine.RegisterScene("InGame", () => Put(Scene(SceneManager.Scene.InGame), "InGameManager"));
		Engine.RegisterScene("ActionEditor", () => { GameObject root = Scene(SceneManager.Scene.ActionEditor); Put(root, "ActionEditor"); Put(root, "CameraManager"); });
		Engine.RegisterScene("EmptyScene", () => Put(Root("EmptyScene"), "EmptyScene"));

		// UI_Common: its ten object layers
		Engine.RegisterPrefab("UI/Prefabs/UI_Common", prefab => {
			UI_Common common = prefab.GetComponent<UI_Common>();
			for (int i = 0; i < (int)UI_Common.Layer.Max; i++) common.m_ObjectLayer.Add(Child(prefab, "Layer" + i));
		});
		// UI_Dialog: its anchor carries the open and the close tween (idle until played); the close tween, when finished, calls OnCloseComplete
		Engine.RegisterPrefab("UI/Prefabs/UI_Dialog", prefab => {
			GameObject anchor = prefab.transform.Find("m_AnchorObject").gameObject;
			anchor.AddComponent<TweenAlpha>().enabled = false;
			TweenAlpha close = anchor.AddComponent<TweenAlpha>();
			close.enabled = false;
			close.onFinished.Add(new EventDelegate(prefab.GetComponent<UI_Dialog>(), "OnCloseComplete"));
		});
		// UIManager: the HP bars object carries its panel (InGame makes one more from Common/Prefabs/UIManager)
		// (and the root and the UI camera's panel, over which the battle's logs move in)
		Engine.RegisterPrefab("UIManager", prefab => {
			prefab.transform.Find("uiHpBars").gameObject.AddComponent<UIPanel>();
			prefab.AddComponent<UIRoot>();
			prefab.transform.Find("m_UICamera").gameObject.AddComponent<UIPanel>();
		});
		Engine.RegisterPrefab("Common/Prefabs/UIManager", prefab => prefab.transform.Find("uiHpBars").gameObject.AddComponent<UIPanel>());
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
			Engine.RegisterPrefab("UI/Prefabs/UI_TalkListItem" + type, prefab => ((UI_TalkListItem)HostTown.Carry(prefab, typeof(UI_TalkListItem))).mTalkType = type);
		}
		// prefabs named other than their script
		// the battle's HUD (for the right or the left hand): its minimap is drawn on a texture
		foreach (string hand in new[] { "Right", "Left" })
			Engine.RegisterPrefab("UI/Prefabs/UI_InGame_" + hand, prefab => {
				UI_InGame ui = (UI_InGame)Engine.AddPrefabComponent(prefab, typeof(UI_InGame));
				ui.isLeft = hand == "Left";
				ui.MiniMap.gameObject.AddComponent<UITexture>();
			});
		// the battle's logos (start, complete, failed, boss, victory): a Logo with its animation
		foreach (string logo in new[] { "logo_start", "logo_missioncomplete", "logo_missionfaild", "logo_boss", "logo_victory" })
			Engine.RegisterPrefab("Logo/Prefabs/" + logo, prefab => Engine.AddPrefabComponent(prefab, typeof(Logo)));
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
		// the soul board: its four limit-break gems and the four background circles
		Engine.RegisterPrefab("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree", prefab => {
			UI_UnitEnhanceTree tree = prefab.GetComponent<UI_UnitEnhanceTree>();
			for (int i = 0; i < tree.limitBreakGems.Length; i++) tree.limitBreakGems[i] = Child(prefab, "LimitBreakGem" + i).AddComponent<LimitBreakGem>();
			for (int i = 0; i < tree.bgCircles.Length; i++) tree.bgCircles[i] = Child(prefab, "bgCircle" + i).AddComponent<UITexture>();
		});
		Engine.RegisterPrefab("UI/Prefabs/UI_WeaponEditListEq", prefab => Engine.AddPrefabComponent(prefab, typeof(UI_WeaponEditList)));
		Engine.RegisterPrefab("OutGame/WeaponShop/weaponshop", prefab => Engine.AddPrefabComponent(prefab, typeof(UI_WeaponShop)));
		Engine.RegisterPrefab("OutGame/MyRoom/myroom", prefab => {
			for (int i = 0; i < 2; i++) Child(prefab, "Camera" + i).AddComponent<Camera>();
		});
		Engine.RegisterPrefab("OutGame/DailyBonus/DailyBonus", prefab => HostTown.Carry(prefab, typeof(UI_DailyBonus)));
		// the area map: its walking character stands idle (no script here gives it a unit to show), its
		// render-texture camera carries the blur, the pages' backgrounds are UI_CommonBG textures
		Engine.RegisterPrefab("UI/Prefabs/UI_Area", prefab => {
			UI_Area area = prefab.GetComponent<UI_Area>();
			area.m_MapInfo.m_Character.gameObject.SetActive(false);
			area.m_MapInfo.m_3DCameraRenderTexture.gameObject.AddComponent<BlurEffect>();
			foreach (GameObject bg in new[] { area.m_EventSelectInfo.CommonBG, area.m_LocationInfo.CommonBG, area.m_FriendInfo.CommonBG, area.m_DeckInfo.CommonBG })
			{
				bg.AddComponent<UITexture>();
				HostTown.Carry(bg, typeof(UI_CommonBG));
			}
		});
		// the locations' scenes (of the server stand-in's locations): their background camera
		foreach (string bg in new[] { "a_bg_001", "a_bg_002", "a_bg_003" })
		{
			Engine.RegisterPrefab("Location/Prefab/" + bg, prefab => Child(prefab, "BGCamera").AddComponent<Camera>());
		}
		// the menu's talk-read reward: its OK button sends OnClickOK to it
		Engine.RegisterPrefab("UI/Prefabs/UI_Menu", prefab => {
			Component reward = prefab.GetComponent<UI_Menu>().AreaTalkReadReward;
			UIButtonMessage ok = reward.transform.Find("okButton").gameObject.AddComponent<UIButtonMessage>();
			ok.target = reward.gameObject;
			ok.functionName = "OnClickOK";
		});
		// a quest's helper in the helper list
		Engine.RegisterPrefab("UI/Prefabs/UI_FriendListItemQuest", prefab => HostTown.Carry(prefab, typeof(UI_FriendListItem)));
		// the area map's location icons (the event's icon too is a UI_AreaLocation): their sprite and texture are buttons
		foreach (string location in new[] { "UI/Prefabs/UI_AreaLocation", "UI/Prefabs/UI_AreaLocationEvent" })
		{
			Engine.RegisterPrefab(location, prefab => {
				if (prefab.GetComponent<UI_AreaLocation>() == null) HostTown.Carry(prefab, typeof(UI_AreaLocation));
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

	// a tap on the object of that name; where the screen has no such object (its prefab's buttons
	// are not here), the button's UIButtonMessage is played: the newest live script with a handler
	// (`function`, as "Method" or "Script.Method", else OnButton or OnClick taking the button; a
	// named one may take nothing, as SendMessage reaches it) gets a button of that name
	public static bool Tap(string name, string function = null)
	{
		GameObject go = GameObject.Find(name);
		if (go != null)
		{
			UICamera.Tap(go);
			return true;
		}
		MonoBehaviour target = null;
		MethodInfo handler = null;
		string script = function != null && function.Contains(".") ? function.Substring(0, function.LastIndexOf('.')) : null;
		if (script != null) function = function.Substring(script.Length + 1);
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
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
		}
		if (target == null) return false;
		GameObject button = Child(target.gameObject, name);
		handler.Invoke(target, handler.GetParameters().Length == 0 ? null : new object[] { button });
		Object.Destroy(button);
		return true;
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
		bool shown = t.parent == null || (label != null && !string.IsNullOrEmpty(label.text)) || t.GetComponent<UIButton>() != null || t.GetComponent<UIController>() != null;
		if (shown)
		{
			text.Append(' ', depth * 2).Append(t.name);
			if (label != null && !string.IsNullOrEmpty(label.text)) text.Append(": \"").Append(label.text.Replace("\n", "\\n")).Append('"');
			text.Append('\n');
			depth++;
		}
		foreach (Transform child in t) Print(child, depth, text);
	}
}
