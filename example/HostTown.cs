/*
 * The host's part for the town: what the town's prefabs hold beyond their blank placeholders (the
 * editor's data that the town's scripts find by name or read), registered with the engine beside
 * Host's. The menus of the town's panel are scripts with their own parts (filled as a placeholder's
 * serialized fields are); the building models and the field carry their colliders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class HostTown
{
	public static void Register()
	{
		// the town's prefab: its path finding (the town's grid; InGame makes its own); its talk is empty (the
		// town sets the talk it opens)
		Engine.RegisterPrefab("Town/TownManager", prefab => {
			Part(prefab, "PathFindingManager", typeof(PathFindingManager));
			Host.Unset(prefab.GetComponent<TownManager>(), "m_Talk");
		});
		// the town's panel: a UIPanel, and its menus, which TownManager finds by name
		Engine.RegisterPrefab("UI/Prefabs/Town/UI_TownPanel", prefab => {
			prefab.AddComponent<UIPanel>();
			GameObject main = Part(prefab, "MainMenu", typeof(TownMainMenu));
			main.transform.Find("shopMenu/caetgoryMenu/decoObject").gameObject.AddComponent<UIButton>();
			// the visit's friend list (and its back button, which sends its tap to the menu) opens when the visit button is tapped
			GameObject friendList = main.transform.Find("friendListObject").gameObject;
			friendList.SetActive(false);
			Message(Part(friendList, "backButton", typeof(UIButton)), main, "OnClickOdekakeBack");
			GameObject buildingMenu = Part(prefab, "BuildingMenu", typeof(BuildingMenu));
			// the obstacle's clearing cost under the destroy button
			Part(Part(buildingMenu.transform.Find("destroyButton").gameObject, "ValueItem", typeof(Transform)), "ValueLabel", typeof(UILabel));
			// the skip and warning dialogs are not under the menu that closes when they open
			buildingMenu.transform.Find("skipMenu").parent = prefab.transform;
			buildingMenu.transform.Find("warningMenu").parent = prefab.transform;
			Part(prefab, "BuildingInfo", typeof(BuildingInfoMenu));
			// the visit panel's home button sends its tap to the panel
			GameObject odekake = Part(prefab, "OdekakeMenu", typeof(OdekakeMenu));
			Message(Part(odekake, "homeButton", typeof(UIButton)), odekake, "OnClickGoHome");
			Part(prefab, "UI_BuildingConfirm", typeof(UI_BuildingConfirm));
			Part(prefab, "BuildingMoveMenu", typeof(BuildingMoveMenu));
			Part(prefab, "UI_CarpenterMenu", typeof(CarpenterMenu));
			// the gift's three cost rows (the item, its fade, picture, needed count, the stock's label and count) on its items' base
			UI_GiftMenu gift = Part(prefab, "UI_GiftMenu", typeof(UI_GiftMenu)).GetComponent<UI_GiftMenu>();
			GameObject itemsBase = (GameObject)typeof(UI_GiftMenu).GetField("itemsBase", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gift);
			List<UI_GiftMenu.ItemInfo> rows = new List<UI_GiftMenu.ItemInfo>();
			for (int i = 0; i < 3; i++)
			{
				UI_GiftMenu.ItemInfo row = new UI_GiftMenu.ItemInfo { itemObject = Part(itemsBase, "Item" + i, typeof(Transform)) };
				foreach (FieldInfo f in typeof(UI_GiftMenu.ItemInfo).GetFields())
					if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(row, Part(row.itemObject, f.Name, f.FieldType).GetComponent(f.FieldType));
				rows.Add(row);
			}
			typeof(UI_GiftMenu).GetField("itemInfos", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gift, rows);
			Part(prefab, "UI_RegionUpgrade", typeof(UI_RegionUpgrade));
		});
		// prefabs named other than their script
		Engine.RegisterPrefab("UI/Prefabs/Town/UI_ConstructionGauge", prefab => {
			Carry(prefab, typeof(UISlider));
			Part(prefab, "Label", typeof(UILabel));
		});
		Engine.RegisterPrefab("UI/Prefabs/Town/UI_ProductionValueIcon", prefab => Carry(prefab, typeof(ProductionValueIcon)));
		// the shop list: its item prefab is an asset of its own, not a row of the list
		Engine.RegisterPrefab("UI/Prefabs/Town/UI_ShopList", prefab => {
			Carry(prefab, typeof(ShopBuildingList));
			GameObject item = prefab.transform.Find("listItemPrefab").gameObject;
			item.transform.parent = null;
			Carry(item, typeof(ShopBuildingListItem));
		});
		Engine.RegisterPrefab("UI/Prefabs/Town/UI_CompleteLogo", prefab => {
			Carry(prefab, typeof(CompleteLogo));
			// its logos' animations have their clip (CompleteLogo plays animation.clip)
			foreach (Logo logo in prefab.GetComponentsInChildren<Logo>(true))
			{
				AnimationClip clip = new AnimationClip();
				clip.name = logo.name;
				logo.animation.AddClip(clip, clip.name);
				logo.animation.clip = clip;
			}
		});
		Engine.RegisterPrefab("UI/Prefabs/Town/UI_CitizenIcon", prefab => {
			prefab.AddComponent<UIPanel>();
			GameObject eventLogo = prefab.transform.Find("eventLogoPrefab").gameObject;
			eventLogo.AddComponent<UIButtonMessage>();
			eventLogo.AddComponent<BoxCollider>();
		});
		// the building models: their box (the carpenter climbs it, the logos stand above it)
		foreach (string modelId in ModelIds())
		{
			Engine.RegisterPrefab("Building/Prefabs/" + modelId, prefab => prefab.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 4f));
		}
		// the field of each region: its ground (layer Stage), which the taps and the shop's placing hit
		for (int region = 1; region <= 2; region++)
		{
			Engine.RegisterPrefab("Town/Prefabs/field_chips_40x41_" + (region + 1), prefab => {
				GameObject ground = Part(prefab, "ground", typeof(BoxCollider));
				ground.layer = LayerMask.NameToLayer("Stage");
				BoxCollider box = ground.GetComponent<BoxCollider>();
				box.center = new Vector3(0f, -0.5f, 0f);
				box.size = new Vector3(200f, 1f, 200f);
			});
		}
	}

	// the models of the town master's buildings and of the construction, the finished box and the bags
	static IEnumerable<string> ModelIds()
	{
		TextAsset master = Resources.Load("Data/TownMaster", typeof(TextAsset)) as TextAsset;
		List<string> ids = new List<string>(TownManager.constructModelNames.Concat(TownManager.completeModelNames).Concat(TownManager.fukuroModelNames));
		if (master != null)
		{
			ids.AddRange(JSONSerializer.Deserialize<TownMasterModel.Param>(master.text).cityBuildingMasterArr.SelectMany(b => b.cityBuildlingLevelMasterArr).Select(l => l.modelId));
		}
		return ids.Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
	}

	// a part of the prefab named name carrying the script, its serialized fields filled as a blank
	// placeholder's are
	static GameObject Part(GameObject parent, string name, Type script)
	{
		GameObject part = ((Component)Resources.Load(parent.name + "/" + name, script)).gameObject;
		part.name = name;
		part.transform.parent = parent.transform;
		return part;
	}

	// the button's tap is sent to the target as its handler's message
	static void Message(GameObject button, GameObject target, string function)
	{
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
	}

	// the prefab carries the script, its serialized fields filled as a blank placeholder's are
	internal static Component Carry(GameObject prefab, Type script)
	{
		Component filled = (Component)Resources.Load(prefab.name + "/" + script.Name, script);
		Component carried = prefab.AddComponent(script);
		for (Type t = script; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
				f.SetValue(carried, f.GetValue(filled));
			}
		}
		foreach (Transform child in filled.transform.Cast<Transform>().ToList())
		{
			child.parent = prefab.transform;
		}
		return carried;
	}
}
