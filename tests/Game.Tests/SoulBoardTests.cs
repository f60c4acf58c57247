// The soul board (ajax/skilltree/list, learnskill; the limit break, ajax/deck/exceed) and
// what a node or a limit break requires: the node before it, soul and runes or crystals, runes of
// power.
extern alias server;

using System.Collections.Generic;
using System.Linq;
using Xunit;
using ServerCard = server::GameServer.Card;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class SoulBoardTests
{
	// the soul board of the inn's leader, opened with the unit bar's button, once its nodes are up
	static UI_UnitEnhanceTree OpenSoulBoard(GameWorld game)
	{
		// The inn must be open, with its unit bar, before the soul board button can be tapped.
		InnWorld.OpenInn(game);
		game.Tap("Button Show Enhance Tree", "UI_UnitBar.OnButton");
		UI_UnitEnhanceTree tree = null;
		// The lambda assigns tree on every check, so the value returned is the board that was
		// found when its six nodes appeared.
		Assert.True(game.Until(() => (tree = game.Find<UI_UnitEnhanceTree>()) != null && Nodes(tree).Count == 6), "the soul board");
		return tree;
	}

	static List<UI_UnitEnhanceTreeItem> Nodes(UI_UnitEnhanceTree tree)
	{
		// Reads the board's private list of node items. Learn picks a node from it by skill
		// number, and the tests check nodes in it by index.
		return GameWorld.Field<List<UI_UnitEnhanceTreeItem>>(tree, "m_UnitEnhanceTreeItems");
	}

	// a tap on the node no, then, once its detail is up, the detail's button
	static void Learn(GameWorld game, UI_UnitEnhanceTree tree, int no, string button)
	{
		// Single throws if no node, or more than one node, carries that number.
		game.Press(Nodes(tree).Single(n => n.m_Skill.no == no), "Button");
		// The press waits on the detail's private isOpened flag, so it lands on a detail that is
		// already open.
		Assert.True(game.Until(() => GameWorld.Field<bool>(tree.m_Menu.m_UI_UnitEnhanceDetail, "isOpened")), "the node's detail");
		game.Press(tree.m_Menu.m_UI_UnitEnhanceDetail, button);
	}

	static ServerCard Leader(ServerPlayer player)
	{
		// The leader is the unit with order 0 in the first deck, looked up on the server by its
		// ucId.
		return player.FindCard(player.decks[0].units.Single(u => u.odrNo == 0).ucId);
	}

	[Fact]
	public void ANodeOpenedWithCrystalsRaisesTheUnit()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = InnWorld.Guest(game);
			UI_UnitEnhanceTree tree = OpenSoulBoard(game);
			// HP is taken before learning; node 1 adds 30 to it.
			int hp = tree.m_Unit.HP;

			Learn(game, tree, 1, "Button OK Crystal");
			Assert.Contains("ジュエルを1個", game.Dialog());
			game.Answer("Yes");

			Assert.True(game.Until(() => Nodes(tree)[0].m_Skill.IsLearned()), "the node is open");
			Assert.Equal(new[] { 1 }, Leader(player).learnedSkills);
			Assert.Equal(49, player.status.crystal);
			// GameWorld.Player is the client's copy, so a matching 49 shows the client took the
			// server's new count.
			Assert.Equal(49, GameWorld.Player.status.crystal);
			Assert.Equal(hp + 30, tree.m_Unit.HP);
			Assert.True(game.Until(() => tree.m_Menu.m_UI_UnitEnhanceDetail == null), "the detail closes");
		}
	}

	[Fact]
	public void NodesOpenedWithSoulAndRunesSpendThem()
	{
		using (GameWorld game = new GameWorld())
		{
			// The setup gives the guest 100 soul and one of item 100520 before the board opens.
			ServerPlayer player = InnWorld.Guest(game, p => { p.status.soul = 100; game.Server.State.AddItem(p, 100520, 1); });
			UI_UnitEnhanceTree tree = OpenSoulBoard(game);

			Learn(game, tree, 1, "Button OK Normal");
			game.Answer("Yes");
			Assert.True(game.Until(() => Nodes(tree)[0].m_Skill.IsLearned()), "the first node is open");
			Learn(game, tree, 2, "Button OK Normal");
			game.Answer("Yes");
			Assert.True(game.Until(() => Nodes(tree)[1].m_Skill.IsLearned()), "the second node is open");

			// The two nodes took 30 soul in all, so 100 became 70. The single item is used up, and
			// the crystals stay at 50.
			Assert.Equal(70, player.status.soul);
			Assert.Equal(0, player.items.Single().num);
			Assert.Equal(50, player.status.crystal);
			Assert.Equal(70, GameWorld.Player.status.soul);
		}
	}

	[Fact]
	public void TheServerRefusesANodeForWantOfSoul()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = InnWorld.Guest(game);
			UI_UnitEnhanceTree tree = OpenSoulBoard(game);

			Learn(game, tree, 1, "Button OK Normal");
			game.Answer("Yes");
			// The refusal comes back as a dialog starting with the server's error name. The client
			// node and the server's learned list both stay empty.
			Assert.StartsWith("ERR_SKILL_NOT_ENOUGH_SOUL", game.Dialog());
			game.Answer("OK");

			Assert.False(Nodes(tree)[0].m_Skill.IsLearned());
			Assert.Empty(Leader(player).learnedSkills);
		}
	}

	[Fact]
	public void ANodeIsOpenedOnlyAfterTheOneBeforeItAndOnlyOnce()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = InnWorld.Guest(game);
			UI_UnitEnhanceTree tree = OpenSoulBoard(game);

			// Asking for node 2 before node 1 brings a dialog with no Yes to answer. Asking for
			// node 1 a second time does the same. Either way learnedSkills ends with 1 in it just
			// once.
			Learn(game, tree, 2, "Button OK Crystal");
			Assert.Equal("前提スキルを解放していません。", game.Dialog());
			game.Answer("OK");
			Learn(game, tree, 1, "Button OK Crystal");
			game.Answer("Yes");
			Assert.True(game.Until(() => Nodes(tree)[0].m_Skill.IsLearned()), "the first node is open");
			Learn(game, tree, 1, "Button OK Crystal");
			Assert.Equal("既に解放済みです。", game.Dialog());

			Assert.Equal(new[] { 1 }, Leader(player).learnedSkills);
		}
	}

	[Fact]
	public void ALimitBreakSpendsRunesOfPowerAndRaisesTheCount()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = InnWorld.Guest(game, p => game.Server.State.AddItem(p, 100120, 1));
			UI_UnitEnhanceTree tree = OpenSoulBoard(game);

			// The third argument names the handler that the press must reach; that handler opens
			// the limit break detail read on the next line.
			game.Press(tree.m_Menu.limitBreakButton, "Button", "OnClickLimitBreak");
			UI_UnitEnhanceLimitBreakDetail detail = tree.m_Menu.m_UI_UnitEnhanceLimitBreakDetail;
			// The detail has exactly one rune button in this setup; Single fails otherwise.
			game.Press(GameWorld.Field<List<UI_UnitEnhanceLimitBreakRuneButton>>(detail, "buttons").Single(), "Button", "OnClick");
			Assert.StartsWith("Rune of Power を\n1 個　消費して", game.Dialog());
			game.Answer("Yes");

			// The wait needs both the raised count and the menu shown again, which together mark
			// the limit break as played out.
			Assert.True(game.Until(() => tree.m_Unit.Card.exceedCnt == 1 && tree.m_Menu.gameObject.activeSelf), "the limit break plays");
			Assert.Equal(1, Leader(player).exceedCnt);
			Assert.Equal(0, player.items.Single().num);
			// After one limit break only the first gem is lit.
			Assert.True(tree.limitBreakGems[0].isValid);
			Assert.False(tree.limitBreakGems[1].isValid);
		}
	}

	[Fact]
	public void ALimitBreakWithoutTheRunesIsNotAsked()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer player = InnWorld.Guest(game);
			UI_UnitEnhanceTree tree = OpenSoulBoard(game);

			game.Press(tree.m_Menu.limitBreakButton, "Button", "OnClickLimitBreak");
			UI_UnitEnhanceLimitBreakDetail detail = tree.m_Menu.m_UI_UnitEnhanceLimitBreakDetail;
			game.Press(GameWorld.Field<List<UI_UnitEnhanceLimitBreakRuneButton>>(detail, "buttons").Single(), "Button", "OnClick");
			// Without the rune, the dialog only informs and is answered with OK. The count stays 0
			// on both the server and the client.
			Assert.StartsWith("限界突破をするには", game.Dialog());
			game.Answer("OK");

			Assert.Equal(0, Leader(player).exceedCnt);
			Assert.Equal(0, tree.m_Unit.Card.exceedCnt);
		}
	}
}
