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
		// a row of the rune list: three slots (count label, empty mark, rune picture)
		Engine.RegisterPrefab("UI/Prefabs/UI_RuneListRow", prefab => {
			UI_RuneListRow row = prefab.GetComponent<UI_RuneListRow>();
			for (int i = 0; i < 3; i++)
			{
				List<UILabel>(row, "m_LabelNums").Add(Child(prefab, "Num" + i).AddComponent<UILabel>());
				List<UISprite>(row, "m_SpriteEmpties").Add(Child(prefab, "Empty" + i).AddComponent<UISprite>());
				List<UITexture>(row, "m_RuneTextures").Add(Child(prefab, "Rune" + i).AddComponent<UITexture>());
			}
		});
		// the gacha screen: its list panel scrolls; the offer row it draws from is made at run time
		Engine.RegisterPrefab("UI/Prefabs/UI_Gacha", prefab => {
			UI_Gacha gacha = prefab.GetComponent<UI_Gacha>();
			prefab.transform.Find("m_PanelGacha").gameObject.AddComponent<UIScrollView>();
			UnityEngine.Object.DestroyImmediate(gacha.uiCharaGacha.gameObject, true);
			gacha.uiCharaGacha = null;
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
