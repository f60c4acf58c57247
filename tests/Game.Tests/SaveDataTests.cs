// Local save data: a new device gets new save data; settings and read flags stay on the
// device across a restart of the app.
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SaveDataTests
{
	[Fact]
	public void ANewDeviceGetsNewSaveData()
	{
		using (GameWorld game = new GameWorld(false))
		{
			Assert.False(SaveData.HasKey(SaveData.Key.Account));
			game.BootToTitle();
			Assert.True(PlayerPrefs.HasKey(SaveData.Key.Account.ToString()));
			Assert.True(PlayerPrefs.HasKey(SaveData.Key.Config.ToString()));
			Assert.True(PlayerPrefs.HasKey(SaveData.Key.CommonSaveData.ToString()));
			Assert.Equal(string.Empty, GlobalDataManager.I.m_Account.token);
		}
	}

	[Fact]
	public void SettingsAndReadFlagsStayAcrossARestart()
	{
		using (GameWorld game = new GameWorld())
		{
			GlobalDataManager.I.m_Config.volumeBgm = 0.25f;
			GlobalDataManager.I.m_CommonSaveData.read.SetAreaTalk("talk_area_0001");
			GlobalDataManager.I.m_CommonSaveData.deckNo = 2;
			Engine.Pause(true);

			game.Restart();
			Assert.Equal(0.25f, GlobalDataManager.I.m_Config.volumeBgm);
			Assert.True(GlobalDataManager.I.m_CommonSaveData.read.IsAreaTalk("talk_area_0001"));
			Assert.Equal(2, GlobalDataManager.I.m_CommonSaveData.deckNo);
		}
	}
}
