// Simple talk balloons: a guide's short lines over a screen, made as the screens make them
// (UI/Prefabs/UI_SimpleTalk under the system GUI): a tap shows the whole line, the next tap the next
// page, a page with a timer ends by itself, and after the last page the talk is done.
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TalkSimpleTests
{
	[Fact]
	public void ASimpleTalkShowsItsPagesOneTapAtATime()
	{
		using (GameWorld game = new GameWorld())
		{
			GameObject go = (GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk"));
			go.transform.parent = UIManager.I.SystemGUIParent.transform;
			UI_SimpleTalk talk = go.GetComponent<UI_SimpleTalk>();
			UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
			foreach (string line in new[] { "Tap the map to choose a quest.", "Then pick a helper.", "Good luck!" })
			{
				UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
				page.m_Body = line;
				page.SetCharacter(CardModel.Param.NPCIndex.Baron);
				info.m_PageInfos.Add(page);
			}
			info.m_PageInfos[2].m_AutoEndTimer = 1f;
			bool done = false;
			talk.Open(info, () => done = true);
			UILabel body = go.transform.Find("m_LabelBody").GetComponent<UILabel>();

			Assert.True(game.Until(() => body.text.Length > 0, 30));
			Assert.NotEqual("Tap the map to choose a quest.", body.text);
			game.Tap("BG Collider", "UI_SimpleTalk.OnButton");
			Assert.Equal("Tap the map to choose a quest.", body.text);
			game.Tap("BG Collider", "UI_SimpleTalk.OnButton");
			Assert.True(game.Until(() => body.text == "Then pick a helper."));
			Assert.True(go.transform.Find("m_FaceIcon").gameObject.activeSelf);

			game.Tap("BG Collider", "UI_SimpleTalk.OnButton");
			Assert.True(game.Until(() => done, 60));
			Assert.Equal("Good luck!", body.text);
		}
	}
}
