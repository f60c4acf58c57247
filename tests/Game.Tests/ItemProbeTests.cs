using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ItemProbeTests
{
	public static string Dump(string name = null) { var sb = new System.Text.StringBuilder(); foreach (var r in Engine.Roots) D(r.transform, 0, sb, name == null); return sb.ToString(); }
	static void D(Transform t, int depth, System.Text.StringBuilder sb, bool on) {
		on |= t.name.StartsWith("UI_Item") || t.name.StartsWith("UI_Rune") || t.name.StartsWith("UI_Other") || t.name.StartsWith("UI_Present") || t.name.StartsWith("UI_Purchase") || t.name.StartsWith("UI_Gacha") || t.name.StartsWith("UI_Input") || t.name.StartsWith("UI_Dialog") || t.name.StartsWith("m_SerialInput");
		if (on) {
		sb.Append(' ', depth*2).Append(t.name).Append(t.gameObject.activeSelf ? "" : " (off)");
		foreach (var c in t.GetComponents<MonoBehaviour>()) sb.Append(" [").Append(c.GetType().Name).Append("]");
		var l = t.GetComponent<UILabel>(); if (l != null && !string.IsNullOrEmpty(l.text)) sb.Append(" \"").Append(l.text.Replace("\n","\\n")).Append('"');
		sb.Append('\n');
		}
		foreach (Transform c in t) D(c, depth+1, sb, on);
	}

	internal static void Probe(Action<GameWorld> act)
	{
		var err = new StringWriter();
		var old = Console.Error;
		Console.SetError(err);
		using (GameWorld game = new GameWorld())
		{
			try {
				Assert.True(game.Until(() => game.Find<UI_TitleBack>() != null));
				act(game);
				File.WriteAllText("/tmp/jshop-probe.txt", Dump("f") + "\n---\n" + err);
			} catch (Exception e) { File.WriteAllText("/tmp/jshop-probe.txt", Dump("f") + e + "\n---\n" + err); throw; }
			finally { Console.SetError(old); }
		}
	}

	[Fact]
	public void Probe1()
	{
		Probe(game => {
			var player = game.Shopper();
			game.Tap("Button Pouch", "UI_Menu.OnButtonPouch");
			Engine.Run(30);
			var list = game.Find<UI_ItemList>();
			game.Press(list, "Button Others");
			Engine.Run(10);
			game.Press(game.Find<UI_OtherItemList>(), "Button Items");
			Engine.Run(30);
			var items = UnityEngine.Object.FindObjectsOfType<UI_ItemShopListItem>();
			game.Press(items[3], "Button BG");
			File.AppendAllText("/tmp/jshop-log.txt", game.Dialog() + "\n");
			game.Answer("Yes");
			File.AppendAllText("/tmp/jshop-log.txt", game.Dialog() + "\n");
			game.Answer("OK");
			game.Press(list, "Button Back");
			game.Tap("Button Pouch", "UI_Menu.OnButtonPouch");
			Engine.Run(30);
			list = game.Find<UI_ItemList>();
			var rows = UnityEngine.Object.FindObjectsOfType<UI_RuneListRow>();
			game.Press(rows[0], "Button Rune0");
			var sale = game.Find<UI_ItemSale>();
			game.Press(sale, "Button Sell Num +");
			game.Press(sale, "Button Sell OK");
			File.AppendAllText("/tmp/jshop-log.txt", game.Dialog() + "\n");
			game.Answer("Yes");
			File.AppendAllText("/tmp/jshop-log.txt", game.Dialog() + "\n");
			game.Answer("OK");
			File.AppendAllText("/tmp/jshop-log.txt", player.status.money + " " + string.Join(",", player.items.ConvertAll(i => i.iId + ":" + i.num)) + "\n");
		});
	}
	[Fact]
	public void Probe2()
	{
		Probe(game => {
			var player = game.Shopper();
			lock (game.Server.State) { game.Server.State.AddPresent(player, 5, "10", "10 Crystals"); game.Server.State.AddPresent(player, 1, "10400000", "Lancer"); }
			game.Tap("Button Present", "UI_Menu.OnButtonPresent");
			Engine.Run(30);
			var rows = UnityEngine.Object.FindObjectsOfType<UI_PresentListItem>();
			File.AppendAllText("/tmp/jshop-log.txt", rows.Length + "\n");
			game.Press(rows[0], "Button Get");
			File.AppendAllText("/tmp/jshop-log.txt", game.Dialog() + "\n");
			game.Answer("OK");
			Engine.Run(30);
			File.AppendAllText("/tmp/jshop-log.txt", player.status.crystal + " " + player.presents.Count + " " + Singleton<GlobalDataManager>.I.m_Player.status.crystal + "\n");
			game.Press(game.Find<UI_Present>(), "Button Receive All");
			File.AppendAllText("/tmp/jshop-log.txt", game.Dialog() + "\n");
			game.Answer("Yes");
			File.AppendAllText("/tmp/jshop-log.txt", game.Dialog() + "\n");
			game.Answer("OK");
			Engine.Run(30);
			File.AppendAllText("/tmp/jshop-log.txt", player.cards.Count + " " + player.presents.Count + " " + Singleton<GlobalDataManager>.I.m_Player.stockCards.Count + "\n");
		});
	}
	[Fact]
	public void Probe3()
	{
		Probe(game => {
			var player = game.Shopper();
			game.Tap("Button (Serial) CommonMenu", "UI_Menu.OnButton");
			Engine.Run(30);
			var rows = UnityEngine.Object.FindObjectsOfType<UI_SerialCodeListItem>();
			File.AppendAllText("/tmp/jshop-log.txt", rows.Length + "\n");
			rows[1].GetComponentInChildren<UIInput>().value = "WELCOME2024";
			game.Press(rows[1], "Button (Send) Serial");
			File.AppendAllText("/tmp/jshop-log.txt", game.Dialog() + "\n");
			game.Answer("OK");
			File.AppendAllText("/tmp/jshop-log.txt", player.presents.Count + " " + game.Find<UI_InputSerial>() + "\n");
		});
	}

	[Fact]
	public void Probe4()
	{
		Probe(game => {
			var player = game.Shopper();
			game.Tap("Button (btn_bottom_gacha)", "UI_Menu.OnButton");
			Engine.Run(60);
			var gacha = game.Find<UI_Gacha>();
			File.AppendAllText("/tmp/jshop-log.txt", gacha + "\n");
			var row = game.Find<UI_GachaCharaCrystal>();
			for (Transform t = row.transform.Find("modelRoot"); t != null; t = t.parent) File.AppendAllText("/tmp/jshop-log.txt", t.name + " " + t.localPosition + " " + t.localScale + " " + t.position + "\n");
			game.Press(row, "Button Exec");
			File.AppendAllText("/tmp/jshop-log.txt", game.Dialog() + "\n");
			game.Answer("Yes");
			Engine.Run(200);
			game.Press(gacha, "Page Acting");
			Engine.Run(200);
			game.Press(gacha, "Page Acting");
			Engine.Run(200);
			File.AppendAllText("/tmp/jshop-log.txt", game.Dialog() + "\n");
		});
	}
}
