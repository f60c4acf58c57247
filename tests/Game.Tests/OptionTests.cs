// The options (UI_Option) opened from the top menu: settings kept in the config, which the
// app saves when it quits and reads back when it starts again; the overuse stopper on the server.
extern alias server;

using UnityEngine;
using Xunit;
using ServerPlayer = server::GameServer.Player;

[Collection("Engine")]
public class OptionTests
{
	static UI_Option OpenOptions(GameWorld game)
	{
		game.Tap("Button Option", "UI_Menu.OnButtonOption");
		// The options are checked straight after the tap, with no wait for them to appear.
		Assert.NotNull(game.Find<UI_Option>());
		return game.Find<UI_Option>();
	}

	[Fact]
	public void OptionsChangedSurviveARestart()
	{
		using (GameWorld game = new GameWorld())
		{
			UI_Option option = OpenOptions(game);
			game.Tap("Button Handedness L", "UI_Option.OnButton");
			FriendWorld.Live("m_SliderBGM").GetComponent<UISlider>().value = 0.2f;
			// The slider's value is set directly, then the test calls the option's BGM change
			// handler itself.
			option.OnChangeSliderBGM();
			// Back closes the options before the restart.
			game.Tap("Button Back", "UI_Option.OnButton");
			Assert.Null(game.Find<UI_Option>());

			// Both changes must outlive the restart: the config's handedness reads L and the
			// reopened slider reads 0.2.
			game.Restart();
			Assert.Equal(ConfigModel.Param.HandednessType.L, GlobalDataManager.I.m_Config.handednessType);
			OpenOptions(game);
			Assert.Equal(0.2f, FriendWorld.Live("m_SliderBGM").GetComponent<UISlider>().value);
		}
	}

	[Fact]
	public void TheStopperTurnsOnAndOffOnTheServer()
	{
		using (GameWorld game = new GameWorld())
		{
			ServerPlayer me = game.Member();
			OpenOptions(game);
			game.Tap("Button Stopper ON", "UI_Option.OnButton");
			Assert.Equal("使いすぎストッパーをONにしました。", game.Dialog());
			game.Answer("OK");
			Assert.True(GlobalDataManager.I.m_Player.info.IsStopperSet);
			// Turning the stopper on sets the client's IsStopperSet and the server's stopper to 1;
			// turning it off puts both back, with 0 on the server.
			lock (game.Server.State) Assert.Equal(1, me.info.stopper);

			game.Tap("Button Stopper OFF", "UI_Option.OnButton");
			Assert.Equal("使いすぎストッパーをOFFにしました。", game.Dialog());
			game.Answer("OK");
			Assert.False(GlobalDataManager.I.m_Player.info.IsStopperSet);
			lock (game.Server.State) Assert.Equal(0, me.info.stopper);
		}
	}
}
