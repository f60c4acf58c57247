/*
 * The example: plays the game as Unity would, on the engine stand-in. Start the game server
 * stand-in first (dotnet run --project stubs/GameServer). Commands, one a line:
 *   tap NAME [FUNCTION]   taps the object NAME (or the screen's button of that name, whose
 *                         handler FUNCTION may be named as OnClick or UI_Title.OnClick); NAME#N taps the
 *                         Nth (from 1, as the screen lists them) of several objects of that name, or of
 *                         several scripts with that handler (e.g. `tap Button BG#2 UI_ItemShopListItem.OnButton`)
 *   type NAME TEXT        types TEXT into the input field NAME (e.g. m_InputWcatEmail), or drags the
 *                         slider NAME to TEXT (0 to 1, e.g. m_SliderBGM 0.2), or chooses TEXT in the
 *                         choice list NAME (e.g. m_PopupYear 1990); NAME#N as in tap
 *   frames N              runs N frames
 *   wait S                waits S seconds of the wall clock (the town's building and production
 *                         times run on it), then runs a frame
 *   talk NAME             plays the talk script Event/NAME.txt of the resources folder as the game
 *                         plays a talk (UI_Common.OpenTalk); `tap Sprite Window BG UI_Talk.OnButton`
 *                         reads on, `tap Button Skip Talk UI_Talk.OnButton` skips
 *   walk X Z              in a battle: holds the virtual stick toward the field point (X, Z) until
 *                         the character is there
 *   attack [N]            in a battle: taps the field N times (attacks; 1 by default)
 *   touch X Y             touches the screen (1136 x 640) at the pixel (X, Y), from the bottom left: the
 *                         3D field's thing there (e.g. the town's building at the centre, 568 320)
 *   drag X1 Y1 X2 Y2      drags a finger on the screen from the pixel (X1, Y1) to (X2, Y2) (as touch): the
 *                         town's building being moved (its menu's move button) goes along and is put down
 *   drop UNIT PART        in a unit list (the inn's party edit): drags the unit of that name onto the
 *                         part PART (a slot Empty0..Empty3, or StockUnitWindow to take it out)
 *   quit
 * After each command the active screen is printed, and in a battle the field (characters, objects).
 */
using System;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		SceneManager.Scene scene = SceneManager.Scene.OutGame;
		// a scene the example doesn't hold (e.g. StageEditor, which has no script in src): the ones it offers
		if (args.Length > 0 && (!Enum.TryParse(args[0], out scene) || Array.IndexOf(Host.Scenes, scene) < 0))
		{
			Console.WriteLine("no scene " + args[0] + " here; the example offers: " + string.Join(", ", Host.Scenes));
			return;
		}
		Host.Boot(scene);
		Engine.Run(150);
		Console.Write(Host.Screen());
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// a line of its own from # on is a comment (the sessions of example/sessions/)
			if (line.TrimStart().StartsWith("#")) continue;
			string[] words = line.Trim().Split(' ', 2);
			switch (words[0])
			{
				case "quit":
					Engine.Quit();
					return;
				case "frames":
					Engine.Run(int.Parse(words[1]));
					break;
				case "wait":
					System.Threading.Thread.Sleep(int.Parse(words[1]) * 1000);
					Engine.Run(1);
					break;
				case "type":
					string[] typed = words.Length > 1 ? words[1].Split(' ', 2) : new string[0];
					UIInput input = typed.Length == 2 && Host.Find(typed[0]) != null ? Host.Find(typed[0]).GetComponent<UIInput>() : null;
					UISlider slider = typed.Length == 2 && Host.Find(typed[0]) != null ? Host.Find(typed[0]).GetComponent<UISlider>() : null;
					UIPopupList list = typed.Length == 2 && Host.Find(typed[0]) != null ? Host.Find(typed[0]).GetComponent<UIPopupList>() : null;
					if (input != null) input.value = typed[1];
					else if (slider != null) slider.value = float.Parse(typed[1], System.Globalization.CultureInfo.InvariantCulture);
					else if (list != null) list.value = typed[1];
					else Console.WriteLine("no input field: " + (typed.Length > 0 ? typed[0] : ""));
					Engine.Run(5);
					break;
				case "touch":
					string[] point = words.Length > 1 ? words[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
					if (point.Length == 2) Host.TapField(new Vector2(float.Parse(point[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(point[1], System.Globalization.CultureInfo.InvariantCulture)));
					else Console.WriteLine("touch X Y");
					Engine.Run(30);
					break;
				case "drag":
					string[] ends = words.Length > 1 ? words[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
					if (ends.Length == 4) Host.DragField(new Vector2(float.Parse(ends[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(ends[1], System.Globalization.CultureInfo.InvariantCulture)), new Vector2(float.Parse(ends[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(ends[3], System.Globalization.CultureInfo.InvariantCulture)));
					else Console.WriteLine("drag X1 Y1 X2 Y2");
					Engine.Run(30);
					break;
				case "talk":
					UIManager.I.CommonUI.OpenTalk(words[1], UIManager.I.gameObject, () => Console.WriteLine("(the talk has ended)"));
					Engine.Run(60);
					break;
				case "tap":
					string[] tap = words.Length > 1 ? SplitTap(words[1]) : new string[] { "" };
					if (!Host.Tap(tap[0], tap[1])) Console.WriteLine("nothing to tap: " + tap[0]);
					Engine.Run(60);
					break;
				case "drop":
					int part = words.Length > 1 ? words[1].LastIndexOf(' ') : -1;
					if (part <= 0 || !Drop(words[1].Substring(0, part), words[1].Substring(part + 1))) Console.WriteLine("nothing to drop: " + (words.Length > 1 ? words[1] : ""));
					Engine.Run(30);
					break;
				case "walk":
					string[] at = words.Length > 1 ? words[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
					if (at.Length == 2) Host.Walk(new Vector3(float.Parse(at[0], System.Globalization.CultureInfo.InvariantCulture), 0f, float.Parse(at[1], System.Globalization.CultureInfo.InvariantCulture)));
					else Console.WriteLine("walk X Z");
					break;
				case "attack":
					// each tap once the last attack is through
					for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
					{
						Host.TapField();
						Engine.RunUntil(() => CharacterManager.I == null || CharacterManager.I.myChara == null || !(CharacterManager.I.myChara.StateContext.CurrentState is PlayerStateAction), 30);
					}
					Engine.Run(30);
					break;
				default:
					Engine.Run(30);
					break;
			}
			Console.WriteLine("----");
			Console.Write(Host.Screen());
			Console.Write(Host.Field());
		}
		// the input ended: the app quits
		if (!Engine.QuitRequested) Engine.Quit();
	}

	// the finger lets the list's unit of that name go over the part named part (what the list's drop finds under it)
	// (a list of fewer slots than units, as the coop list, has no item for the others)
	static bool Drop(string unit, string part)
	{
		UI_UnitSelectList list = (UI_UnitSelectList)UnityEngine.Object.FindObjectOfType(typeof(UI_UnitSelectList));
		UI_UnitListItem item = list == null ? null : System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Concat(list.SelectUnitListItems, list.StockUnitListItems), i => i != null && i.gameObject.activeInHierarchy && i.m_Unit != null && i.m_Unit.Name == unit);
		if (item == null) return false;
		GameObject onto = new GameObject(part);
		typeof(UI_UnitSelectList).GetMethod("OnDropItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(list, new object[] { item, onto });
		UnityEngine.Object.Destroy(onto);
		return true;
	}

	// "NAME" or "NAME FUNCTION", where NAME may hold spaces ("Button (btn_start)") and FUNCTION is a method name
	static string[] SplitTap(string text)
	{
		int last = text.LastIndexOf(' ');
		if (last > 0 && text.Substring(last + 1).Replace(".", "").Length > 0 && (text.Substring(last + 1).StartsWith("On", StringComparison.Ordinal) || text.Substring(last + 1).Contains(".On")))
		{
			return new[] { text.Substring(0, last), text.Substring(last + 1) };
		}
		return new[] { text, null };
	}
}
