/*
 * Each line of a talk script becomes one of these command objects. Setup receives the comma-split
 * fields, with args[0] being the command name, and Play performs the command. Play's result tells
 * UI_Talk.Next to run the following command at once (true) or to stop until a tween, a transition,
 * a press or an outside caller calls Next. Skip serves the skip button, and returning false stops
 * skipping there; GetAssetPaths lists files to preload. NAME, EMO, TALKTYPE, SHAKETALK, VOICE and
 * ALWAYSFOCUS only write per-target state into the owner's Controller, which a later TALK, WAIT or
 * Focus reads and often resets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class UI_Talk : MonoBehaviour
{
    /// <summary>
    /// Defaults for a command: Setup reads nothing, a press never advances, Play completes at once,
    /// Skip passes over the command without running it, and there are no assets to preload.
    /// </summary>
    public class CommandBase
    {
        public UI_Talk owner { get; set; }

        /// <summary>
        /// Enum.Parse is case-sensitive here and also accepts numeric text, so "2" gives R. Any
        /// failure is logged and yields NONE, whose slot still exists in the Controller lists.
        /// </summary>
        public static Target ParseTarget(string str)
        {
            Target result;
            try
            {
                result = (Target)Enum.Parse(typeof(Target), str);
            }
            catch (Exception ex)
            {
                result = Target.NONE;
                UnityEngine.Debug.LogError(ex);
            }

            return result;
        }

        public virtual void Setup(List<string> args)
        {
            return;
        }

        public virtual bool OnPress()
        {
            return false;
        }

        public virtual bool Play()
        {
            return true;
        }

        public virtual bool Skip()
        {
            return true;
        }

        public virtual List<string> GetAssetPaths()
        {
            return null;
        }
    } 


    // 常にフォーカスされ続ける
    public class Command_ALWAYSFOCUS : CommandBase
    {
        Target m_Target;
        bool m_Focus;

        /// <summary>
        /// Only the exact text "ON" turns forcing on; anything else, including "on", turns it off.
        /// </summary>
        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_Focus = (args[2] == "ON") ? true : false;
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;

            // Focus brightens every forced slot after its normal dimming, and Command_OUT clears
            // all forced slots. Skip is not overridden, so this is not applied while skipping.
            talk_ctrl.m_Controller.m_ForceFocuses[(int)m_Target] = m_Focus;

            return true;
        }
    }

	// 会話中は動作しないが待ち時間を待つ
	public class Command_WAIT : CommandBase
	{
		Target m_Target;
		float m_Time;
		/// <summary>
		/// Every WAIT tween shares this name, so Skip stops whichever wait is running.
		/// </summary>
		string m_TweenName = "commandwait";

		public override void Setup(List<string> args)
		{
			m_Target = ParseTarget(args[1]);
			m_Time = float.Parse(args[2]);
		}
        
        /// <summary>
        /// Shows the emotion that Command_EMO left pending in the C, R and L slots, then resets
        /// each slot to NONE, so a stored emotion is used by a single TALK or WAIT.
        /// </summary>
        void AttatchEmotion()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            System.Action<Target> UpdateEmotion = tgt =>
                                                  {
                                                      var emotion = talk_ctrl.m_Controller.m_EmotionEffects[(int)tgt];
                                                      talk_ctrl.ApplyEmotion(tgt, emotion);
                                                      talk_ctrl.m_Controller.m_EmotionEffects[(int)tgt] = UI_Talk.EmoType.NONE;
                                                  };

            UpdateEmotion(Target.C);
            UpdateEmotion(Target.R);
            UpdateEmotion(Target.L);
        }

        public override bool Play()
		{
			UI_Talk talk_ctrl = owner as UI_Talk;
			talk_ctrl.Focus(m_Target);
            
            AttatchEmotion();

            // The tween only provides the delay: its 1→0 value is ignored, and m_Time seconds
            // later the completion calls Next.
            Action<float> tweenUpdate = (float val) =>
			{
			};
			Action tweenComplete = () =>
			{
				talk_ctrl.Next();
			};

			iTween.ValueTo(talk_ctrl.gameObject, iTween.Hash(
				"name", m_TweenName,
				"time", m_Time,
				"from", 1,
				"to", 0,
				"onupdate", tweenUpdate,
				"oncomplete", tweenComplete
			));

			// False halts Next's chain until the tween completes.
			return false;
		}

		/// <summary>
		/// Stopping the tween discards its completion, so Next is not called from here; the skip
		/// loop advances the index itself and continues because this returns true.
		/// </summary>
		public override bool Skip()
		{
			UI_Talk talk_ctrl = owner as UI_Talk;
			iTween.StopByName(talk_ctrl.gameObject, m_TweenName);
			return true;
		}
	}

	// エモーション
	public enum EmoType
	{
		NONE,
        SURPRISE,
        ATTENTION,
        IMPACT,
        ANGRY,
        SAD,
        JOY,
        LOVE,
        SWEAT,
        QUESTION,
	    MAX
	}
	public class Command_EMO : CommandBase
	{
		Target m_Target;
		EmoType m_Emotion;

        /// <summary>
        /// Unknown names are logged and fall back to NONE.
        /// </summary>
        public static EmoType ParseEmoType(string str)
        {
            EmoType result = EmoType.NONE;
            try
            {
                result = (EmoType)Enum.Parse(typeof(EmoType), str);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex);
            }
            return result;
        }

		public override void Setup(List<string> args)
		{
			m_Target = ParseTarget(args[1]);
			m_Emotion = ParseEmoType(args[2]);
		}

		public override bool Play()
		{
			UI_Talk talk_ctrl = owner as UI_Talk;
			// Only stored; the emotion appears when the next TALK or WAIT calls AttatchEmotion.
			// Skip is not overridden, so a skipped EMO line stores nothing.
			talk_ctrl.m_Controller.m_EmotionEffects[(int)m_Target] = m_Emotion;
			return true;
		}
	}

	// トークタイプ
	public enum TalkType
	{
		NORMAL,
		MONOLOGUE,
		STRONG,
        SHOUT,
        WHISPER,
		MAX
	}
	public class Command_TALKTYPE : CommandBase
	{
		Target m_Target;
		TalkType m_TalkType;

		/// <summary>
		/// Unknown names are logged and fall back to NORMAL.
		/// </summary>
		public static TalkType ParseTalkType(string str)
		{
			TalkType result = TalkType.NORMAL;
			try
			{
				result = (TalkType)Enum.Parse(typeof(TalkType), str);
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogError(ex);
			}
			return result;
		}

		public override void Setup(List<string> args)
		{
			m_Target = ParseTarget(args[1]);
			m_TalkType = ParseTalkType(args[2]);
		}

		public override bool Play()
		{
			UI_Talk talk_ctrl = owner as UI_Talk;
            // Consumed and reset to NORMAL by the next TALK for the same slot. Skip replays this
            // so the choice survives skipping.
            talk_ctrl.m_Controller.m_TalkTypes[(int)m_Target] = m_TalkType;
			return true;
		}

		public override bool Skip()
		{
			return Play();
		}
	}

    // 背景の表示指示
	public class Command_BG3D : CommandBase
	{
        string m_Path = string.Empty;

		public override void Setup(List<string> args)
		{
			m_Path = args[1];
		}

		public override bool Play()
		{
			// Shows the background texture only when a prefab was obtained, and builds the 3D
			// location from it; a null object just hides the background. Returns true, so the
			// script continues at once.
			Func<GameObject, bool> setLocation = (GameObject obj) =>
			{
				owner.m_TextureBG.gameObject.SetActive(obj != null);
				if (obj != null)
				{
					(owner as UI_Talk).InstantiateLocationObject(obj);
				}

				return true;
			};

			if (string.IsNullOrEmpty(m_Path))
			{
                return setLocation(null);
			}
			else
			{
				// A loaded asset that is not a GameObject becomes null through the "as" cast and
				// hides the background.
				UnityEngine.Object obj = owner.Load(m_Path);
                return setLocation(obj as GameObject);
			}
		}

		/// <summary>
		/// Replayed while skipping so the background is correct after a skip.
		/// </summary>
		public override bool Skip()
		{
			return Play();
		}

        /// <summary>
        /// Returns null rather than an empty list when there is no path.
        /// </summary>
        public override List<string> GetAssetPaths()
        {
            if (string.IsNullOrEmpty(m_Path))
            {
                return null;
            }
            return new List<string>() { m_Path };
        }
	}

    // 背景の表示指示
	public class Command_BG : CommandBase
    {
        string m_Path = string.Empty;

        public override void Setup(List<string> args)
        {
            m_Path = args[1];
        }

        public override bool Play()
        {
            // Same shape as Command_BG3D, but assigns a Texture2D straight to m_TextureBG.
            Func<Texture2D, bool> setTexture = (Texture2D tex) =>
			{
				owner.m_TextureBG.gameObject.SetActive(tex != null);
				if (tex != null)
				{
					owner.m_TextureBG.mainTexture = tex;
				}
                
                return true;
            };

            if (string.IsNullOrEmpty(m_Path))
            {
                return setTexture(null);
            }
            else
            {
				// An empty path, or an asset that is not a Texture2D, ends up as null and hides
				// the background.
				UnityEngine.Object obj = owner.Load( m_Path );
                return setTexture(obj as Texture2D);
            }
        }

        public override bool Skip()
        {
            return Play();
        }

        public override List<string> GetAssetPaths()
        {
            if (string.IsNullOrEmpty(m_Path))
            {
                return null;
            }

            return new List<string>() { m_Path };
        }
    }

    // キャラ絵の表示指示
    public class Command_IMG : CommandBase
    {
        Target m_Target;
        string m_Path = string.Empty;

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_Path = args[2];
        }

        public override bool Play()
        {
            //立ち絵ファイル名(contractNumberとか)かパスバンドル(Assets/Resourcesからのパス)かを判定
            string path = GetImgPath();

            //リソースのロード
			UnityEngine.Object obj = owner.Load(path);
            // Paths such as "Card/Talk/catora01.png" switch the emotion icon placement to CATORA.
            // "Card/Talk/catora.png" does not match, because (.+) needs at least one character
            // before the extension.
            var charaType = TalkCharaType.NORMAL;
            if (System.Text.RegularExpressions.Regex.IsMatch(path, "^Card\\/Talk\\/(catora|skytanuki)(.+)\\.png$"))
            {
                charaType = TalkCharaType.CATORA;
            }

            // LR sets L and R, ALL sets all three, and NONE or FRONT set nothing. A failed load
            // leaves null textures on the chosen slots.
            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
				owner.m_TextureL.mainTexture = obj as Texture;
                owner.m_EmoItemL.SetPositionByCharaType(charaType);
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
				owner.m_TextureC.mainTexture = obj as Texture;
                owner.m_EmoItemC.SetPositionByCharaType(charaType);
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
				owner.m_TextureR.mainTexture =  obj as Texture;
                owner.m_EmoItemR.SetPositionByCharaType(charaType);
            }

            return true;
        }

        /// <summary>
        /// Returns the same resolved path that Play loads, so the preloaded file is the one that
        /// gets used.
        /// </summary>
        public override List<string> GetAssetPaths()
        {
            return new List<string>() { GetImgPath() };
        }

        /// <summary>
        /// A purely numeric argument is taken as a card number and turned into that card's Bust
        /// image path; any other text is used as the path as written.
        /// </summary>
        private string GetImgPath()
        {
            string path = string.Empty;
            int num;
            if (int.TryParse(m_Path, out num))
            {
                path = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, num);
            }
            else
            {
                path = m_Path;
            }
            return path;
        }

        /// <summary>
        /// Replayed when skipping so the right portraits are in place after a skip.
        /// </summary>
        public override bool Skip()
        {
            return Play();
        }
    }

    // 表示名の指示
    public class Command_NAME : CommandBase
    {
        Target m_Target;
        string m_Name = string.Empty;

        /// <summary>
        /// The hero placeholder is replaced at parse time with the player's current name.
        /// </summary>
        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_Name = args[2].Trim();
            m_Name = m_Name.Replace("<HERO_NAME>", Singleton<GlobalDataManager>.I.m_Player.info.name);
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            // The name stays in this slot for every later TALK of the target until another NAME
            // overwrites it. LR and ALL have their own slots, separate from L, C and R.
            talk_ctrl.m_Controller.m_Name[(int)m_Target] = m_Name;
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // ウィンドウの開始
    public class Command_OPEN : CommandBase
    {
        /// <summary>
        /// Only clears the head talk item's message when there is one; the script continues
        /// immediately.
        /// </summary>
        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            talk_ctrl.OpenWindow();
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // ウィンドウの終了
    public class Command_CLOSE : CommandBase
    {
        /// <summary>
        /// Clears emotions and shakes on every character and on the background. It does not end the
        /// script itself.
        /// </summary>
        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            talk_ctrl.CloseWindow();
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // キャラ絵 IN
    public class Command_IN : CommandBase
    {
        Target m_Target;

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
        }

        // アップデートとなった場合にパラメータ調整に使用するパネルを更新
        void UpdateParam(GameObject obj, UITexture tex, float v, Target target)
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            float delta = (talk_ctrl.m_TestCharaOutX - talk_ctrl.m_TestCharaInX) * (1 - v);
            float x;
            if (target == Target.L)
            {
                x = -(talk_ctrl.m_TestCharaInX + delta);
            }
            else if (target == Target.C)
            {
                x = -(0 + delta);
            }
            else
            {
                x = (talk_ctrl.m_TestCharaInX + delta);
            }

            Vector3 pos = obj.transform.localPosition;
            pos.x = x;
            pos.y = 20;
            obj.transform.localPosition = pos;

            Color col = tex.color;
            col.a = v;
            tex.color = col;
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            talk_ctrl.FocusColor(m_Target, false);

            // count tracks the tweens started. The shared completion calls Next only when the last
            // one finishes, so ALL, with three tweens, advances once.
            int count = 0;
            System.Action tweenComplete = () =>
                                          {
                                              if (--count <= 0)
                                              {
                                                  talk_ctrl.Next();
                                              }
                                          };

            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                count++;
                talk_ctrl.m_AdjustTextureL.gameObject.SetActive( true );
                Action<float> updateL = (float val) =>
                                        {
                                            UpdateParam( talk_ctrl.m_AdjustTextureL, talk_ctrl.m_TextureL, val, Target.L );
                                        };
                // Puts the portrait in its off-stage, transparent pose before the tween begins.
                updateL(0);
                iTween.ValueTo(talk_ctrl.gameObject, iTween.Hash(
                    "name", "in",
                    "from", 0,
                    "to", 1,
                    "time", talk_ctrl.m_TestCharaTime,
                    "easetype", talk_ctrl.m_TestCharaInEase,
                    "onupdate", updateL,
                    "oncomplete", tweenComplete
                ));
            }
            
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                count++;
                talk_ctrl.m_AdjustTextureC.gameObject.SetActive( true );
                Action<float> updateC = (float val) =>
                {
                    UpdateParam(talk_ctrl.m_AdjustTextureC, talk_ctrl.m_TextureC, val, Target.C);
                };
                updateC(0);
                iTween.ValueTo(talk_ctrl.gameObject, iTween.Hash(
                    "name", "in",
                    "from", 0,
                    "to", 1,
                    "time", talk_ctrl.m_TestCharaTime,
                    "easetype", talk_ctrl.m_TestCharaInEase,
                    "onupdate", updateC,
                    "oncomplete", tweenComplete
                ));
            }

            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                count++;
                talk_ctrl.m_AdjustTextureR.gameObject.SetActive( true );
                Action<float> updateR = (float val) =>
                {
                    UpdateParam(talk_ctrl.m_AdjustTextureR, talk_ctrl.m_TextureR, val, Target.R);
                };
                updateR(0);
                iTween.ValueTo(talk_ctrl.gameObject, iTween.Hash(
                    "name", "in",
                    "from", 0,
                    "to", 1,
                    "time", talk_ctrl.m_TestCharaTime,
                    "easetype", talk_ctrl.m_TestCharaInEase,
                    "onupdate", updateR,
                    "oncomplete", tweenComplete
                ));
            }

            // True only for targets that start no tween (NONE, FRONT), which lets Next continue;
            // otherwise the last tween completion advances the script.
            return count <= 0;
        }

        /// <summary>
        /// All IN tweens share the name "in", so one stop ends them, and each chosen portrait is
        /// then snapped to its final pose (v=1). Returns true so skipping continues.
        /// </summary>
        public override bool Skip()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            iTween.StopByName(talk_ctrl.gameObject, "in");
            
            if( m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR )
            {
                talk_ctrl.m_AdjustTextureL.gameObject.SetActive( true );
                UpdateParam(talk_ctrl.m_AdjustTextureL, talk_ctrl.m_TextureL, 1, Target.L);
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                talk_ctrl.m_AdjustTextureC.gameObject.SetActive( true );
                UpdateParam(talk_ctrl.m_AdjustTextureC, talk_ctrl.m_TextureC, 1, Target.C);
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                talk_ctrl.m_AdjustTextureR.gameObject.SetActive( true );
                UpdateParam(talk_ctrl.m_AdjustTextureR, talk_ctrl.m_TextureR, 1, Target.R);
            }
            
            return true;
        }
    }

    // キャラ絵 OUT
    public class Command_OUT : CommandBase
    {
        Target m_Target;

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
        }

        // アップデートとなった場合にパラメータ調整に使用するパネルを更新
        void UpdateParam(GameObject obj, UITexture tex, float v, Target target)
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            float delta = (talk_ctrl.m_TestCharaOutX - talk_ctrl.m_TestCharaInX) * (1 - v);
            float x;
            if (target == Target.L)
            {
                x = -(talk_ctrl.m_TestCharaInX + delta);
            }
            else if (target == Target.C)
            {
                x = -(0 + delta);
            }
            else
            {
                x = (talk_ctrl.m_TestCharaInX + delta);
            }

            Vector3 pos = obj.transform.localPosition;
            pos.x = x;
            obj.transform.localPosition = pos;

            Color col = tex.color;
            col.a = v;
            tex.color = col;
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            talk_ctrl.FocusColor(m_Target, false);

            int count = 0;
            System.Action tweenComplete = () =>
                                          {
                                              if (--count <= 0)
                                              {
                                                  talk_ctrl.Next();
                                              }
                                          };

            // Each chosen portrait starts fully shown and slides out to v=0 with the OUT ease.
            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                count++;
                talk_ctrl.m_AdjustTextureL.gameObject.SetActive( true );
                Action<float> updateL = (float val) =>
                {
                    UpdateParam(talk_ctrl.m_AdjustTextureL, talk_ctrl.m_TextureL, val, Target.L);
                };
                updateL( 1 );
                iTween.ValueTo(talk_ctrl.gameObject, iTween.Hash(
                    "name", "out",
                    "from", 1,
                    "to", 0,
                    "time", talk_ctrl.m_TestCharaTime,
                    "easetype", talk_ctrl.m_TestCharaOutEase,
                    "onupdate", updateL,
                    "oncomplete", tweenComplete
                ));
            }

            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                count++;
                talk_ctrl.m_AdjustTextureC.gameObject.SetActive( true );
                Action<float> updateC = (float val) =>
                {
                    UpdateParam(talk_ctrl.m_AdjustTextureC, talk_ctrl.m_TextureC, val, Target.C);
                };
                updateC(1);
                iTween.ValueTo(talk_ctrl.gameObject, iTween.Hash(
                    "name", "out",
                    "from", 1,
                    "to", 0,
                    "time", talk_ctrl.m_TestCharaTime,
                    "easetype", talk_ctrl.m_TestCharaOutEase,
                    "onupdate", updateC,
                    "oncomplete", tweenComplete
                ));
            }

            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                count++;
                talk_ctrl.m_AdjustTextureR.gameObject.SetActive( true );
                Action<float> updateR = (float val) =>
                {
                    UpdateParam(talk_ctrl.m_AdjustTextureR, talk_ctrl.m_TextureR, val, Target.R);
                };
                updateR( 1 );
                iTween.ValueTo(talk_ctrl.gameObject, iTween.Hash(
                    "name", "out",
                    "from", 1,
                    "to", 0,
                    "time", talk_ctrl.m_TestCharaTime,
                    "easetype", talk_ctrl.m_TestCharaOutEase,
                    "onupdate", updateR,
                    "oncomplete", tweenComplete
                ));
            }
            
            // These resets run when the tweens start, not when they end. ResetForceFocus clears
            // every forced slot, not only the target's.
            talk_ctrl.ApplyEmotion(m_Target, EmoType.NONE);
            talk_ctrl.ApplyShakeChara(m_Target, UI_TalkShake.Mode.NONE);
            talk_ctrl.ResetForceFocus();

            return count <= 0;
        }
        
        /// <summary>
        /// Skipping does not finish the slide: the chosen portraits' adjust objects are hidden
        /// outright, and true lets skipping continue.
        /// </summary>
        public override bool Skip()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            iTween.StopByName(talk_ctrl.gameObject, "out");

            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                talk_ctrl.m_AdjustTextureL.gameObject.SetActive( false );
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                talk_ctrl.m_AdjustTextureC.gameObject.SetActive( false );
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                talk_ctrl.m_AdjustTextureR.gameObject.SetActive( false );
            }

            return true;
        }
    }

    // トーク(メッセージの追加、内容の更新)
    public class Command_TALK : CommandBase
    {
        Target m_Target;
        string m_Message = string.Empty;

        UI_TalkListItem m_TalkListItem;

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            // An escaped "\n" in the script becomes a real line break. The raw line was split on
            // commas, so a message cannot itself contain a comma.
            m_Message = args[2].Trim().Replace("\\n", "\n");

        }

        void CreateTalkItem()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;

            // A name never set for this slot is treated as empty.
            string name = talk_ctrl.m_Controller.m_Name[(int)m_Target] ?? string.Empty;
            var target = m_Target;

            // Talk type and talk shake are one-shot: they are read for this item and then reset,
            // so later talks in the slot start as NORMAL and NONE.
            var talkType = talk_ctrl.m_Controller.m_TalkTypes[(int)m_Target];
            talk_ctrl.m_Controller.m_TalkTypes[(int)m_Target] = UI_Talk.TalkType.NORMAL;

            var shakeMode = talk_ctrl.m_Controller.m_ShakeTalkEffects[(int)m_Target];
            talk_ctrl.m_Controller.m_ShakeTalkEffects[(int)m_Target] = UI_TalkShake.Mode.NONE;

            // An unnamed NORMAL line is shown as a monologue.
            if (string.IsNullOrEmpty(name) && talkType == UI_Talk.TalkType.NORMAL)
            {
                talkType = UI_Talk.TalkType.MONOLOGUE;
            }

            GameObject obj = null;
            switch (talkType)
            {
                case TalkType.NORMAL:
                    obj = Instantiate(Resources.Load("UI/Prefabs/UI_TalkListItem")) as GameObject;
                    break;

                case TalkType.STRONG:
                case TalkType.MONOLOGUE:
                case TalkType.SHOUT:
                case TalkType.WHISPER:
                default:
                    // The prefab name is the base name plus the enum name; for example, SHOUT
                    // loads "UI/Prefabs/UI_TalkListItemSHOUT".
                    obj = Instantiate(Resources.Load("UI/Prefabs/UI_TalkListItem" + talkType)) as GameObject;
                    break;

            }

            if (obj != null)
            {

                // Placed under the talk list panel with unit scale at the local origin; its final
                // spot is set later by UpdateTalkItemsAlignPos.
                obj.transform.parent = talk_ctrl.m_TalkList.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                var component = obj.GetComponent<UI_TalkListItem>();
                component.owner = talk_ctrl;
                component.ShakeMode = shakeMode;
				// The suppression flag set by Command_VOICE goes to this one item and is then
				// cleared.
				component.m_DoesSupressTalkSE = 
					talk_ctrl.m_Controller.m_DoesSupressNextTalkSE;
				talk_ctrl.m_Controller.m_DoesSupressNextTalkSE = false;
                m_TalkListItem = component;

                // The hero name is substituted here at play time, whereas Command_NAME does it
                // during parsing.
                m_Message = m_Message.Replace("<HERO_NAME>", Singleton<GlobalDataManager>.I.m_Player.info.name);
                component.Setup(name, target, m_Message);
                
                // Appended at the end, so the list runs from oldest (index 0) to newest.
                talk_ctrl.m_TalkListItems.Add(component);
            }
        }

        void AttatchEmotion()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            System.Action<Target> UpdateEmotion = tgt =>
                                                  {
                                                      var emotion = talk_ctrl.m_Controller.m_EmotionEffects[(int)tgt];
                                                      talk_ctrl.ApplyEmotion(tgt, emotion);
                                                      talk_ctrl.m_Controller.m_EmotionEffects[(int)tgt] = UI_Talk.EmoType.NONE;
                                                  };

            UpdateEmotion(Target.C);
            UpdateEmotion(Target.R);
            UpdateEmotion(Target.L);
        }

        /// <summary>
        /// Builds and shows the item, focuses the speaker and starts the text. When StartTalk calls
        /// back, the list is realigned, older items are masked and all items ease to their aligned
        /// spots with the new item's ease settings. Returns false, so the script waits for a press,
        /// which OnPress handles.
        /// </summary>
        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;

            CreateTalkItem();
            talk_ctrl.Focus(m_Target);

            m_TalkListItem.Activate();
            m_TalkListItem.StartTalk(()=>
            {
                talk_ctrl.UpdateTalkItemsAlignPos();
                talk_ctrl.UpdateTalkItemsMask();
                talk_ctrl.MoveDownAlignPos(m_TalkListItem.mEaseDownType, m_TalkListItem.mEaseDownTime, () => { });
            });

            
            // Pending emotions are shown after the talk starts and then cleared for later lines.
            AttatchEmotion();

            return false;
        }

		/// <summary>
		/// Advances only when FinishTalk reports true; its callback realigns the list and snaps the
		/// items into place instead of easing them. Skip is not overridden, so skipped talk lines
		/// create no item.
		/// </summary>
		public override bool OnPress()
		{
            UI_Talk talk_ctrl = owner as UI_Talk;
            if (m_TalkListItem.FinishTalk(()=>
            {
                talk_ctrl.UpdateTalkItemsAlignPos();
                talk_ctrl.SkipMoveDown();
            }))
            {
                return true;
            }

            return false;
		}
    }

    // イベント
    public class Command_EVENT : CommandBase
    {
        string m_MethodName = string.Empty;

        public override void Setup(List<string> args)
        {
            m_MethodName = args[1];
        }

        /// <summary>
        /// With the debug flag set, no event is sent and the script just continues.
        /// </summary>
        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;

            if (talk_ctrl.DebugEventCommandSkip)
            {
                return true;
            }

            // After sending, the chain stops and something outside this method has to call Next.
            // Skip replays this, so the skip button halts at each event.
            talk_ctrl.SendEvent(m_MethodName);
            return false;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // ボイス再生
    public class Command_VOICE : CommandBase
    {
        public string m_Path;

        /// <summary>
        /// "VOICE,path" and any text second field give a literal path, and so does a two-field line
        /// with a number, e.g. "VOICE,1001" gives path "1001". "VOICE,cardId,n" builds a card voice
        /// path with the 1-based n made 0-based, e.g. "VOICE,1001,3" → GetAssetVoicePath(1001,
        /// (VoiceType)2).
        /// </summary>
        public override void Setup(List<string> args)
        {
            int cardId = 0;
            if (args.Count == 2 ||
                !int.TryParse(args[1], out cardId))
            {
                m_Path = args[1];
            }
            else
            {
                m_Path = SoundManager.GetAssetVoicePath(cardId, (SoundManager.VoiceType)(int.Parse(args[2]) - 1));
            }
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            // Any running voice is cut first, and the flag makes the next TALK item suppress its
            // talk SE. Not played while skipping, as Skip is not overridden.
            Singleton<SoundManager>.I.StopVoice();
            Singleton<SoundManager>.I.PlayVoice(m_Path);
            talk_ctrl.m_Controller.m_DoesSupressNextTalkSE = true;
            return true;
        }

        public override List<string> GetAssetPaths()
        {
            // The path is always listed for preloading, whichever form set it.
            return new List<string>() { this.m_Path };
        }
    }

    // SE
    public class Command_SE : CommandBase
    {
        SoundManager.SE m_Index;

        public override void Setup(List<string> args)
        {
            // There is no fallback here: an unknown name throws, and ParseEventData's catch then
            // stops parsing the rest of the script.
            m_Index = (SoundManager.SE)Enum.Parse(typeof(SoundManager.SE), args[1]);
        }

        public override bool Play()
        {
            Singleton<SoundManager>.I.Play(m_Index, false, 0);
            return true;
        }
    }

    // ジングル
    public class Command_JINGLE : CommandBase
    {
        SoundManager.JINGLE m_Index;

        public override void Setup(List<string> args)
        {
            // Same strict parsing as Command_SE.
            m_Index = (SoundManager.JINGLE)Enum.Parse(typeof(SoundManager.JINGLE), args[1]);
        }

        public override bool Play()
        {
            Singleton<SoundManager>.I.Play(m_Index, false);
            return true;
        }
    }

    // BGM
    public class Command_BGM : CommandBase
    {
        SoundManager.BGM m_Index;

        public override void Setup(List<string> args)
        {
            // "Original" picks the BGM that InitExec recorded when the talk opened. This works
            // because InitExec runs before the script is parsed.
            if (args[1].Equals("Original"))
            {
                m_Index = (owner as UI_Talk).m_OriginalBGMIndex;
            }
            else
            {
                m_Index = (SoundManager.BGM)Enum.Parse(typeof (SoundManager.BGM), args[1]);
            }
        }

        public override bool Play()
        {
            // Only indices 1 to 34 are played, looping. Any other value, including an "Original"
            // of 0, stops the BGM instead.
            if (m_Index > 0 && (int)m_Index < 35)
            {
                Singleton<SoundManager>.I.Play(m_Index, true, (System.Action)null);
            }
            else
            {
                Singleton<SoundManager>.I.StopBGM(0);
            }
            return true;
        }

        /// <summary>
        /// The skip button does not call this; it plays only the last BGM it passes.
        /// </summary>
        public override bool Skip()
        {
            return Play();
        }
    }

    // キャラ絵ローカルポジション指示
    public class Command_POS : CommandBase
    {
        Target m_Target;
        Vector3 m_Position;

        public override void Setup(List<string> args)
        {
            // 0:POS 1:TARGET 2:X 3:Y 4:Z
            m_Target = ParseTarget(args[1]);

            // Unparsable numbers become 0, while a missing field throws and ends parsing. LR and
            // ALL give every chosen portrait the same position.
            float x = 0;
            float y = 0;
            float z = 0;
            float.TryParse(args[2], out x);
            float.TryParse(args[3], out y);
            float.TryParse(args[4], out z);

            m_Position = new Vector3(x, y, z);
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;

            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                talk_ctrl.m_TextureL.transform.localPosition = m_Position;
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                talk_ctrl.m_TextureC.transform.localPosition = m_Position;
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                talk_ctrl.m_TextureR.transform.localPosition = m_Position;
            }

            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // キャラ絵スケール指示
    public class Command_SCALE : CommandBase
    {
        Target m_Target;
        Vector3 m_Scale;

        public override void Setup(List<string> args)
        {
            // 0:SCALE 1:TARGET 2:X 3:Y 4:Z
            m_Target = ParseTarget(args[1]);

            // Unparsable numbers become 0, so "SCALE,L,1,x,1" gives a zero y scale and flattens
            // the portrait.
            float x = 0;
            float y = 0;
            float z = 0;
            float.TryParse(args[2], out x);
            float.TryParse(args[3], out y);
            float.TryParse(args[4], out z);

            m_Scale = new Vector3(x, y, z);
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;

            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                talk_ctrl.m_TextureL.transform.localScale = m_Scale;
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                talk_ctrl.m_TextureC.transform.localScale = m_Scale;
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                talk_ctrl.m_TextureR.transform.localScale = m_Scale;
            }

            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    public class Command_FADE : CommandBase
    {
        string m_Type;
        float m_Time;
        Color m_Color;

        bool m_Complete = false;

        /// <summary>
        /// The fields are the type, the seconds, then BLACK, WHITE or three numbers for r, g and b;
        /// alpha is forced to 1, and unparsable numbers become 0.
        /// </summary>
        public override void Setup(List<string> args)
        {
            m_Type = args[1];
            float.TryParse(args[2], out m_Time);

            string colorName = args[3];
            switch (colorName)
            {
            case "BLACK":
                m_Color = Color.black;
                break;

            case "WHITE":
                m_Color = Color.white;
                break;

            default:
                float.TryParse(args[3], out m_Color.r);
                float.TryParse(args[4], out m_Color.g);
                float.TryParse(args[5], out m_Color.b);
                m_Color.a = 1;
                break;
            }
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;

            switch (m_Type)
            {
            // Front fades go through TransitionManager and call Next when done.
            case "IN":
            case "IN_FRONT":
                {
                    Singleton<TransitionManager>.I.ColorIn(
                        new TransitionManager.TransitionInfo
                        {
                            color = m_Color,
                            time = m_Time,
                            onComplete = () =>
                            {
                                talk_ctrl.Next();
                            },
                        });
                    break;
                }
            case "OUT":
            case "OUT_FRONT":
                {
                    Singleton<TransitionManager>.I.ColorOut(
                        new TransitionManager.TransitionInfo
                        {
                            color = m_Color,
                            time = m_Time,
                            onComplete = () =>
                            {
                                talk_ctrl.Next();
                            },
                        });

                    break;
                }
            // Back fades tween the alpha of m_TextureFadeBG in the chosen color: IN_BACK from 1 to
            // 0, OUT_BACK from 0 to 1. These tweens carry no name.
            case "IN_BACK":
                {
                    Action<float> tweenUpdate = (float val) =>
                    {
                        talk_ctrl.m_TextureFadeBG.color = new Color(m_Color.r, m_Color.g, m_Color.b, val);
                    };
                    Action tweenComplete = () =>
                    {
                        talk_ctrl.Next();
                    };

                    iTween.ValueTo(talk_ctrl.gameObject, iTween.Hash(
                        "from", 1,
                        "to", 0,
                        "time", m_Time,
                        "onupdate", tweenUpdate,
                        "oncomplete", tweenComplete
                    ));
                    break;
                }
            case "OUT_BACK":
                {
                    Action<float> tweenUpdate = (float val) =>
                    {
                        talk_ctrl.m_TextureFadeBG.color = new Color(m_Color.r, m_Color.g, m_Color.b, val);
                    };
                    Action tweenComplete = () =>
                    {
                        talk_ctrl.Next();
                    };

                    iTween.ValueTo(talk_ctrl.gameObject, iTween.Hash(
                        "from", 0,
                        "to", 1,
                        "time", m_Time,
                        "onupdate", tweenUpdate,
                        "oncomplete", tweenComplete
                    ));
                    break;
                }
            // An unknown type is logged and passed over by continuing at once.
            default:
                {
                    Debug.LogError("Invalid fade command type.");
                    return true;
                }
            }

            // Every valid type waits for its completion to call Next.
            return false;
        }

        /// <summary>
        /// Front fades run again in full and return false, so skipping stops at them. Back fades
        /// and unknown types return true without touching the fade texture.
        /// </summary>
        public override bool Skip()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;

            switch (m_Type)
            {
            case "IN":
            case "IN_FRONT":
                {
                    Singleton<TransitionManager>.I.ColorIn(
                        new TransitionManager.TransitionInfo
                        {
                            color = m_Color,
                            time = m_Time,
                            onComplete = () =>
                            {
                                talk_ctrl.Next();
                            },
                        });
                    break;
                }
            case "OUT":
            case "OUT_FRONT":
                {
                    Singleton<TransitionManager>.I.ColorOut(
                        new TransitionManager.TransitionInfo
                        {
                            color = m_Color,
                            time = m_Time,
                            onComplete = () =>
                            {
                                talk_ctrl.Next();
                            },
                        });

                    break;
                }
            default:
                return true;
            }

            return false;
            }
    }

    // シェイク base
    public class Command_SHAKEBase : CommandBase
    {
        /// <summary>
        /// Unknown names are logged and fall back to NONE.
        /// </summary>
        public static UI_TalkShake.Mode ParseShakeMode(string str)
        {
            UI_TalkShake.Mode result = UI_TalkShake.Mode.NONE;
            try
            {
                result = (UI_TalkShake.Mode)Enum.Parse(typeof(UI_TalkShake.Mode), str);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex);
            }
            return result;
        }
    }

    // シェイクBG
    public class Command_SHAKEBG : Command_SHAKEBase
    {
        UI_TalkShake.Mode m_ShakeMode;

        public override void Setup(List<string> args)
        {
            m_ShakeMode = ParseShakeMode(args[1]);
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            // Applied to the background at once, and replayed when skipping.
            talk_ctrl.m_ShakeBG.SetShakeMode( m_ShakeMode );
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // シェイクキャラ
    public class Command_SHAKECHARA : Command_SHAKEBase
    {
        Target m_Target;
        UI_TalkShake.Mode m_ShakeMode;

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_ShakeMode = ParseShakeMode( args[2] );
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            // Applied to the target characters at once through ApplyShakeChara.
            talk_ctrl.ApplyShakeChara(m_Target, m_ShakeMode);
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // シェイクトーク
    public class Command_SHAKETALK : Command_SHAKEBase
    {
        Target m_Target;
        UI_TalkShake.Mode m_ShakeMode;

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_ShakeMode = ParseShakeMode( args[2] );
        }

        public override bool Play()
        {
            UI_Talk talk_ctrl = owner as UI_Talk;
            // Only stored; the next TALK for this slot hands it to its item and resets it.
            talk_ctrl.m_Controller.m_ShakeTalkEffects[(int)m_Target] = m_ShakeMode;
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }
}
