// The achievements of the common menu: the phone's bridge has no achievement service here.
using Xunit;

[Collection("Engine")]
public class AchievementTests
{
	[Fact]
	public void WithoutAnAchievementServiceTheAchievementButtonSignsNobodyIn()
	{
		using (GameWorld game = new GameWorld())
		{
			game.Member();
			game.Tap("Button (Achievement) CommonMenu", "UI_Menu.OnButton");
			Assert.False(GlobalDataManager.I.m_CommonSaveData.isGameCenterSignedin);
			Assert.Null(game.Dialog());
		}
	}
}
