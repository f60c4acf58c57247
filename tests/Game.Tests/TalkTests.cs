// The story talk player and the rules of its commands: the test's own talk script
// (Event/<name>.txt in the world's resources folder) opened as the game opens one, UI_Common.OpenTalk.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TalkTests
{
	// the talk's owner, which EVENT commands call
	class Owner : MonoBehaviour
	{
		/// <summary>
		/// called holds the name of the handler last reached. talk holds the UI_Talk it was given,
		/// so a test can call Next on it.
		/// </summary>
		public string called;
		public UI_Talk talk;

		/// <summary>
		/// Nothing in this class calls this method; the script's EVENT,OnTalkEvent command reaches
		/// it by its name.
		/// </summary>
		void OnTalkEvent(UI_Talk talk)
		{
			called = "OnTalkEvent";
			this.talk = talk;
		}
	}

	/// <summary>
	/// xUnit builds a new test class instance for each test, so these fields start empty every
	/// time. Each test sets game in its using, and Open sets the rest.
	/// </summary>
	GameWorld game;
	UI_Talk talk;
	Owner owner;
	bool done;

	UI_Talk Open(params string[] script)
	{
		// The script lines are joined with newlines, and the file ends with one.
		game.AddResource("Event/test_talk.txt", string.Join("\n", script) + "\n");
		owner = new GameObject("TalkOwner").AddComponent<Owner>();
		// The talk is opened by name with the owner's object, and the close callback sets done.
		talk = UIManager.I.CommonUI.OpenTalk("test_talk", owner.gameObject, () => done = true);
		Assert.True(game.Until(() => talk.gameObject.activeSelf, 30), "the talk opens");
		return talk;
	}

	T Part<T>(string name) where T : Component
	{
		// Looks only at a direct child of the talk with that name.
		return talk.transform.Find(name).GetComponent<T>();
	}

	UI_TalkListItem[] Balloons()
	{
		// GetComponentsInChildren skips inactive objects by default, so this counts only the
		// balloons being shown.
		return talk.GetComponentsInChildren<UI_TalkListItem>();
	}

	// the player reads the line to its end, then taps the window
	void Read()
	{
		// 60 steps give the line time to show in full before the tap.
		Engine.Run(60);
		game.Tap("Sprite Window BG", "UI_Talk.OnButton");
	}

	[Fact]
	public void ATalkScriptRunsToItsEndShowingItsNamesAndLines()
	{
		using (game = new GameWorld())
		{
			GlobalDataManager.I.m_Player.info.name = "Ann";
			// "<HERO_NAME>" is replaced by the player's name set above. The "\\n" puts a
			// backslash-n into the script, which the balloon shows as a real line break.
			Open("NAME,L,Kyle", "NAME,R,<HERO_NAME>", "IN,L", "TALK,L,Hello there.\\nWelcome to town.", "TALK,R,Thanks!", "OUT,L", "CLOSE");
			Assert.True(game.Until(() => Balloons().Length == 1));
			// The line must finish showing before its labels are read.
			Engine.Run(60);
			Assert.Equal("Kyle", Balloons()[0].LabelName.text);
			Assert.Contains("Hello there.\nWelcome to town.", Balloons()[0].LabelMessage.text);

			Read();
			Assert.True(game.Until(() => Balloons().Length == 2));
			Engine.Run(60);
			Assert.Equal("Ann", Balloons()[1].LabelName.text);
			Assert.Contains("Thanks!", Balloons()[1].LabelMessage.text);
			Assert.False(done);

			Read();
			Assert.True(game.Until(() => done));
			// The last tap ends the script, the talk is deactivated, and the close callback sets
			// done.
			Assert.False(talk.gameObject.activeSelf);
		}
	}

	[Fact]
	public void PictureCommandsPlaceTheCharactersAndFocusTheSpeaker()
	{
		using (game = new GameWorld())
		{
			Open("IMG,L,Card/Talk/kyle.png", "IMG,R,Card/Talk/ann.png", "POS,R,10,20,0", "SCALE,R,1.5,1.5,1", "IN,L", "ALWAYSFOCUS,L,ON",
				"TALK,R,Hi.", "OUT,L", "TALK,R,Bye.");
			Assert.True(game.Until(() => Balloons().Length == 1));
			// Each texture's name is its file name without the extension.
			Assert.Equal("kyle", Part<UITexture>("m_TextureL").mainTexture.name);
			Assert.Equal("ann", Part<UITexture>("m_TextureR").mainTexture.name);
			Assert.Equal(new Vector3(10f, 20f, 0f), Part<UITexture>("m_TextureR").transform.localPosition);
			Assert.Equal(new Vector3(1.5f, 1.5f, 1f), Part<UITexture>("m_TextureR").transform.localScale);
			// IN,L moves the left picture's adjust node to x = -m_TestCharaInX.
			Assert.Equal(new Vector3(-talk.m_TestCharaInX, 20f, 0f), talk.transform.Find("m_AdjustTextureL").localPosition);
			Assert.Equal(1f, Part<UITexture>("m_TextureL").color.a);
			// R speaks: R is lit, and so is L, always in focus
			Assert.Equal(1f, Part<UITexture>("m_TextureR").color.r);
			Assert.Equal(1f, Part<UITexture>("m_TextureL").color.r);
			// The centre picture is neither speaking nor kept in focus, so it is dimmed to 0.75.
			Assert.Equal(0.75f, Part<UITexture>("m_TextureC").color.r);

			Read();
			Assert.True(game.Until(() => Balloons().Length == 2));
			// OUT,L makes the left picture transparent and moves its adjust node out to
			// -m_TestCharaOutX.
			Assert.Equal(0f, Part<UITexture>("m_TextureL").color.a);
			Assert.Equal(-talk.m_TestCharaOutX, talk.transform.Find("m_AdjustTextureL").localPosition.x);
		}
	}

	[Fact]
	public void BackgroundCommandsShowFadeAndShakeTheScene()
	{
		using (game = new GameWorld())
		{
			// the test's own location: its background camera
			Engine.RegisterPrefab("Location/test_location", prefab => {
				GameObject camera = new GameObject("BGCamera");
				camera.AddComponent<Camera>();
				camera.transform.parent = prefab.transform;
			});
			Open("BG,BG/bg_town.png", "FADE,OUT_BACK,0.2,BLACK", "FADE,OUT,0.2,BLACK", "SHAKEBG,QUAKE_H", "TALK,C,Dark.", "FADE,IN_BACK,0.2,WHITE", "FADE,IN,0.2,BLACK", "SHAKEBG,NONE",
				"BG3D,Location/test_location.prefab", "TALK,C,Light.");
			Assert.True(game.Until(() => Balloons().Length == 1));
			Assert.True(Part<UITexture>("m_TextureBG").gameObject.activeSelf);
			Assert.Equal("bg_town", Part<UITexture>("m_TextureBG").mainTexture.name);
			// FADE,OUT_BACK with BLACK makes the fade background opaque black. FADE,OUT raises the
			// common fade texture to full alpha. SHAKEBG,QUAKE_H starts the iTween "shake".
			Assert.Equal(new Color(0f, 0f, 0f, 1f), Part<UITexture>("m_TextureFadeBG").color);
			Assert.Equal(1f, UIManager.I.CommonUI.FadeTexture.color.a);
			Assert.True(iTween.IsRunningByName(talk.transform.Find("m_ShakeBG").gameObject, "shake"));

			Read();
			Assert.True(game.Until(() => Balloons().Length == 2));
			// IN_BACK with WHITE leaves the fade background white at alpha 0. IN clears the common
			// fade, and SHAKEBG,NONE stops the shake.
			Assert.Equal(new Color(1f, 1f, 1f, 0f), Part<UITexture>("m_TextureFadeBG").color);
			Assert.Equal(0f, UIManager.I.CommonUI.FadeTexture.color.a);
			Assert.False(iTween.IsRunningByName(talk.transform.Find("m_ShakeBG").gameObject, "shake"));
			Assert.NotNull(OutGameManager.I.transform.Find("test_location(Clone)"));
		}
	}

	[Fact]
	public void StyleCommandsShapeOnlyTheNextBalloon()
	{
		using (game = new GameWorld())
		{
			// The type, shake, voice and emotion commands all come before the first TALK.
			Open("NAME,L,Kyle", "TALKTYPE,L,STRONG", "SHAKETALK,L,QUAKE_V", "VOICE,Sound/Voice/kyle_01.wav", "EMO,L,JOY", "TALK,L,Watch out!",
				"TALK,L,Again.", "CLOSE", "TALK,C,(Quiet.)");
			Assert.True(game.Until(() => Balloons().Length == 1));
			UI_TalkListItem first = Balloons()[0];
			Assert.Equal(UI_Talk.TalkType.STRONG, first.mTalkType);
			Assert.Equal(UI_TalkShake.Mode.QUAKE_V, first.ShakeMode);
			Assert.True(first.transform.Find("m_IconVoice").gameObject.activeSelf);
			Assert.True(talk.transform.Find("m_EmoItemL/JOY").gameObject.activeSelf);

			Read();
			Assert.True(game.Until(() => Balloons().Length == 2));
			UI_TalkListItem second = Balloons()[1];
			// The second balloon is back to NORMAL, with no shake and no voice icon, so those
			// commands shaped only the first balloon.
			Assert.Equal(UI_Talk.TalkType.NORMAL, second.mTalkType);
			Assert.Equal(UI_TalkShake.Mode.NONE, second.ShakeMode);
			Assert.False(second.transform.Find("m_IconVoice").gameObject.activeSelf);

			// CLOSE takes the marks away; a line without a name is a monologue
			Read();
			Assert.True(game.Until(() => Balloons().Length == 3));
			Assert.False(talk.transform.Find("m_EmoItemL/JOY").gameObject.activeSelf);
			Assert.Equal(UI_Talk.TalkType.MONOLOGUE, Balloons()[2].mTalkType);
		}
	}

	[Fact]
	public void TheBgmCommandPlaysATuneAndOriginalGoesBackToTheOneBefore()
	{
		using (game = new GameWorld())
		{
			SoundManager.I.Play(SoundManager.BGM.Title);
			// SE and JINGLE run here but are not checked; only the BGM index is.
			Open("SE,decide", "JINGLE,Missionstart", "BGM,Town", "TALK,C,In town.", "BGM,Original", "TALK,C,Back.");
			Assert.True(game.Until(() => Balloons().Length == 1));
			Assert.Equal(SoundManager.BGM.Town, SoundManager.I.m_LastBgmIndex);
			Read();
			Assert.True(game.Until(() => Balloons().Length == 2));
			Assert.Equal(SoundManager.BGM.Title, SoundManager.I.m_LastBgmIndex);
		}
	}

	[Fact]
	public void WaitHoldsTheTalkForItsTimeAndAnEventUntilTheOwnerGoesOn()
	{
		using (game = new GameWorld())
		{
			Open("WAIT,C,1", "EVENT,OnTalkEvent", "TALK,C,After.");
			// WAIT,C,1 holds for one second, 30 steps, so after 20 steps the event has not yet
			// run. The Until allows up to 20 more.
			Engine.Run(20);
			Assert.Null(owner.called);
			Assert.True(game.Until(() => owner.called != null, 20));
			Assert.Same(talk, owner.talk);
			// 30 steps later still no balloon: the talk stays at the event until Next is called.
			Engine.Run(30);
			Assert.Empty(Balloons());

			owner.talk.Next();
			Assert.True(game.Until(() => Balloons().Length == 1));
		}
	}

	[Fact]
	public void TheSkipButtonRunsThroughTheLinesUpToAnEventAndToTheEnd()
	{
		using (game = new GameWorld())
		{
			Open("TALK,C,One.", "BGM,Town", "TALK,C,Two.", "EVENT,OnTalkEvent", "TALK,C,Three.", "TALK,C,Four.");
			Assert.True(game.Until(() => Balloons().Length == 1));
			// The skip runs through the lines and commands up to the event. The BGM is applied and
			// the event handler is called, but only one balloon is shown.
			game.Tap("Button Skip Talk", "UI_Talk.OnButton");
			Assert.Equal("OnTalkEvent", owner.called);
			Assert.Equal(SoundManager.BGM.Town, SoundManager.I.m_LastBgmIndex);
			Assert.Single(Balloons());

			owner.talk.Next();
			Assert.True(game.Until(() => Balloons().Length == 2));
			// After the event, a second skip runs to the end, and done is already true when the
			// tap returns.
			game.Tap("Button Skip Talk", "UI_Talk.OnButton");
			Assert.True(done);
		}
	}

	[Fact]
	public void WithTheDebugEventSkipAnEventIsPassedOver()
	{
		using (game = new GameWorld())
		{
			Open("TALK,C,Before.", "EVENT,OnTalkEvent", "TALK,C,After.");
			// The flag is set after Open and before the first balloon shows, so the EVENT line is
			// passed over without reaching the owner.
			talk.DebugEventCommandSkip = true;
			Assert.True(game.Until(() => Balloons().Length == 1));
			Read();
			Assert.True(game.Until(() => Balloons().Length == 2));
			Assert.Null(owner.called);
		}
	}
}
