/*
 * The host's part for the items, the shops, the presents, the purchase and the gacha screens: what
 * their prefabs hold beyond their blank placeholders (the editor's data that their scripts index or
 * find by name), registered with the engine beside Host's.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class HostShop
{
	public static void Register()
	{
		// a row of the rune list: three slots (count label, empty mark, rune picture, and the slot's
		// button, whose message sends the tap to the row)
		Engine.RegisterPrefab("UI/Prefabs/UI_RuneListRow", prefab => {
			UI_RuneListRow row = prefab.GetComponent<UI_RuneListRow>();
			for (int i = 0; i < 3; i++)
			{
				List<UILabel>(row, "m_LabelNums").Add(Child(prefab, "Num" + i).AddComponent<UILabel>());
				List<UISprite>(row, "m_SpriteEmpties").Add(Child(prefab, "Empty" + i).AddComponent<UISprite>());
				List<UITexture>(row, "m_RuneTextures").Add(Child(prefab, "Rune" + i).AddComponent<UITexture>());
				UIButtonMessage button = Child(prefab, "Button Rune" + i).AddComponent<UIButtonMessage>();
				button.target = prefab;
				button.functionName = "OnButton";
			}
		});
		// the gacha screen: its list panel scrolls; the offer row it draws from is made at run time
		Engine.RegisterPrefab("UI/Prefabs/UI_Gacha", prefab => {
			UI_Gacha gacha = prefab.GetComponent<UI_Gacha>();
			prefab.transform.Find("m_PanelGacha").gameObject.AddComponent<UIScrollView>();
			UnityEngine.Object.DestroyImmediate(gacha.uiCharaGacha.gameObject, true);
			gacha.uiCharaGacha = null;
		});
		// the character gacha's cuts (the parts the reveal finds by name): the court models (the
		// second's body carries its material), the third cut's camera with its animation and its
		// back lights; the rarity logo's marks
		Engine.RegisterPrefab("OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut01", prefab => Child(prefab, "ply_courtmodel"));
		Engine.RegisterPrefab("OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut02", prefab =>
			Child(Child(prefab, "ply_courtmodel"), "body").AddComponent<SkinnedMeshRenderer>());
		Engine.RegisterPrefab("OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut03", prefab => {
			Child(prefab, "gacha_cut03_camera").AddComponent<Animation>();
			foreach (string light in new[] { "light_back_star02", "light_back_star03", "light_back_star04" }) Child(prefab, light);
		});
		Engine.RegisterPrefab("OutGame/CharacterGacha/Prefabs/logo_rarity", prefab => {
			foreach (string mark in new[] { "star_01", "star_02", "star_03", "star_04", "star_05", "rainbow_lune", "rainbow_highlune", "raobow_starlune", "new", "get" })
				Child(prefab, mark);
		});
		// the weapon gacha's effect: the lion's material, a pivot for each weapon type (sword, glove,
		// axe, spear, bow, rod)
		Engine.RegisterPrefab("OutGame/WeaponGacha/Prefabs/WeaponGacha", prefab => {
			WeaponGacha effect = prefab.GetComponent<WeaponGacha>();
			effect.m_MeshRendererLion.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
			for (int i = 0; i < 6; i++) List<GameObject>(effect, "m_ObjPivots").Add(Child(prefab, "Pivot" + i));
		});
		// the weapon gacha's terms: named other than its script, which is the rune terms' (UI_Gacha reads its height so)
		Engine.RegisterPrefab("UI/Prefabs/Gacha/UI_GachaTermsWeapon", prefab => Engine.AddPrefabComponent(prefab, typeof(UI_GachaTermsRune)));
		// the weapon gacha's result: its weapon panel, whose labels and sprites show the drawn weapon
		Engine.RegisterPrefab("UI/Prefabs/Gacha/UI_GachaWeaponResult", prefab => {
			UI_GachaWeaponResult.WeaponInfo info = new UI_GachaWeaponResult.WeaponInfo { obj = Child(prefab, "Weapon Panel"), rarity = new System.Collections.Generic.List<UISprite>() };
			foreach (FieldInfo f in typeof(UI_GachaWeaponResult.WeaponInfo).GetFields())
				if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(info, Child(info.obj, f.Name).AddComponent(f.FieldType));
			List<UI_GachaWeaponResult.WeaponInfo>(prefab.GetComponent<UI_GachaWeaponResult>(), "weaponPanelList").Add(info);
		});
		// the birthday entry: the year's and the month's choice lists show the choice on the labels
		// the entry reads
		Engine.RegisterPrefab("UI/Prefabs/UI_InputBirthday", prefab => {
			UI_InputBirthday entry = prefab.GetComponent<UI_InputBirthday>();
			UIPopupList year = (UIPopupList)Field(entry, "m_PopupYear").GetValue(entry);
			UIPopupList month = (UIPopupList)Field(entry, "m_PopupMonth").GetValue(entry);
			year.textLabel = (UILabel)Field(entry, "m_LabelYear").GetValue(entry);
			month.textLabel = (UILabel)Field(entry, "m_LabelMonth").GetValue(entry);
			for (int y = DateTime.Now.Year; y >= 1900; y--) year.items.Add(y.ToString());
			for (int m = 1; m <= 12; m++) month.items.Add(m.ToString());
		});
		// the player's profile: its invite button opens the invitation box prefab
		Engine.RegisterPrefab("UI/Prefabs/UI_UserStatus", prefab => {
			UI_UserStatus status = prefab.GetComponent<UI_UserStatus>();
			UnityEngine.Object.DestroyImmediate((GameObject)Field(status, "m_InvitationBoxPrefab").GetValue(status), true);
			Serialize(status, "m_InvitationBoxPrefab", Resources.Load("UI/Prefabs/UI_InvitationBox"));
		});
		// the invitation box: its background carries the open and the close tween (by tween group,
		// idle until played); the close tween, when finished, calls OnCloseComplete
		Engine.RegisterPrefab("UI/Prefabs/UI_InvitationBox", prefab => {
			UI_InvitationBox box = prefab.GetComponent<UI_InvitationBox>();
			GameObject bg = ((UISprite)Field(box, "m_SpriteBG").GetValue(box)).gameObject;
			TweenAlpha open = bg.AddComponent<TweenAlpha>();
			open.tweenGroup = (int)eInvitationBoxTweenGroup.Open;
			open.enabled = false;
			TweenAlpha close = bg.AddComponent<TweenAlpha>();
			close.tweenGroup = (int)eInvitationBoxTweenGroup.Close;
			close.enabled = false;
			close.onFinished.Add(new EventDelegate(box, "OnCloseComplete"));
		});
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static FieldInfo Field(object component, string field)
	{
		return component.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
	}

	static System.Collections.Generic.List<T> List<T>(object component, string field)
	{
		System.Collections.Generic.List<T> list = (System.Collections.Generic.List<T>)Field(component, field).GetValue(component);
		if (list == null) Serialize(component, field, list = new System.Collections.Generic.List<T>());
		return list;
	}

	static void Serialize(object component, string field, object value)
	{
		Field(component, field).SetValue(component, value);
	}
}
