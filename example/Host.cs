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
		"CoopManager", "ShopReceiver", "GraphicsManager", "CameraManager", "CharacterManager", "ValnetixWebSocket",
	};

	static bool s_Registered;

	// registers the scenes and the prefabs' contents with the engine (once a process)
	public static void Register()
	{
		if (s_Registered) return;
		s_Registered = true;

		Engine.RegisterScene("Common", () => { GameObject root = Root("Common"); foreach (string m in CommonManagers) Put(root, m); });
		Engine.RegisterScene("OutGame", () => { GameObject root = Scene(SceneManager.Scene.OutGame); GameObject go = Put(root, "OutGameManager"); go.AddComponent<Camera>(); });
		Engine.RegisterScene("InGame", () => Put(Scene(SceneManager.Scene.InGame), "InGameManager"));
		Engine.RegisterScene("ActionEditor", () => Put(Scene(SceneManager.Scene.ActionEditor), "ActionEditor"));
		Engine.RegisterScene("EmptyScene", () => Put(Root("EmptyScene"), "EmptyScene"));

		// UI_Common: its ten object layers
		Engine.RegisterPrefab("UI/Prefabs/UI_Common", prefab => {
			UI_Common common = prefab.GetComponent<UI_Common>();
			for (int i = 0; i < (int)UI_Common.Layer.Max; i++) common.m_ObjectLayer.Add(Child(prefab, "Layer" + i));
		});
		// UI_Dialog: its anchor carries the open and the close tween
		Engine.RegisterPrefab("UI/Prefabs/UI_Dialog", prefab => {
			GameObject anchor = prefab.transform.Find("m_AnchorObject").gameObject;
			anchor.AddComponent<TweenAlpha>();
			anchor.AddComponent<TweenAlpha>();
		});
		// UIManager: the HP bars object carries its panel
		Engine.RegisterPrefab("UIManager", prefab => prefab.transform.Find("uiHpBars").gameObject.AddComponent<UIPanel>());
		// prefabs named other than their script
		Engine.RegisterPrefab("OutGame/Portal/Portal", prefab => prefab.AddComponent<UI_PortalCounter>());
		Engine.RegisterPrefab("UI/Prefabs/UI_WeaponEditListEq", prefab => prefab.AddComponent<UI_WeaponEditList>());
		Engine.RegisterPrefab("OutGame/WeaponShop/weaponshop", prefab => prefab.AddComponent<UI_WeaponShop>());
		Engine.RegisterPrefab("OutGame/MyRoom/myroom", prefab => {
			for (int i = 0; i < 2; i++) Child(prefab, "Camera" + i).AddComponent<Camera>();
		});
		Engine.RegisterPrefab("OutGame/Titleback/Titleback", prefab => {
			UI_TitleBack back = prefab.AddComponent<UI_TitleBack>();
			Serialize(back, "m_AnimationBG", Child(prefab, "m_AnimationBG").AddComponent<Animation>());
			Serialize(back, "m_AnimatorLogo", Child(prefab, "m_AnimatorLogo").AddComponent<Animator>());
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

	static void Serialize(object component, string field, object value)
	{
		component.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
	}

	// a tap on the object of that name; where the screen has no such object (its prefab's buttons
	// are not here), the button's UIButtonMessage is played: the newest live script with a handler
	// (`function`, as "Method" or "Script.Method", else OnButton or OnClick taking the button) gets
	// a button of that name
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
				MethodInfo m = Handler(behaviour.GetType(), method);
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
		handler.Invoke(target, new object[] { button });
		Object.Destroy(button);
		return true;
	}

	static MethodInfo Handler(Type type, string name)
	{
		for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			MethodInfo m = type.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, new[] { typeof(GameObject) }, null);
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
