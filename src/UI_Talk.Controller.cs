/*
 * Holds per-speaker script state that commands write and that TALK, WAIT and Focus read. Each list
 * has one slot per Target value (7 slots, indexed by (int)Target), and a one-shot flag marks the
 * next talk item to suppress its SE.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UI_Talk : MonoBehaviour
{
    // 会話コントローラ
    public class Controller
    {
        public List<string> m_Name;
        public List<EmoType> m_EmotionEffects;
        public List<TalkType> m_TalkTypes;
        public List<UI_TalkShake.Mode> m_ShakeTalkEffects;
        public bool m_DoesSupressNextTalkSE;
        public List<bool> m_ForceFocuses;

        public Controller()
        {
            Init();
        }
        /// <summary>
        /// Replaces every list with a fresh one, so each slot returns to its type default: null
        /// names, NONE emotions, NORMAL talk types and no forced focus. Runs on construction and in
        /// InitExec at each Open.
        /// </summary>
        public void Init()
        {
            m_Name = new List<string>(new string[(int)Target.Max]);
            m_EmotionEffects = new List<EmoType>(new EmoType[(int)Target.Max]);
            m_EmotionEffects.ForEach(x=>x = EmoType.NONE);
            m_TalkTypes = new List<TalkType>(new TalkType[(int)Target.Max]);
            m_TalkTypes.ForEach(x=>x = TalkType.NORMAL);
            m_ShakeTalkEffects = new List<UI_TalkShake.Mode>(new UI_TalkShake.Mode[(int)Target.Max]);
            m_ShakeTalkEffects.ForEach(x=>x = UI_TalkShake.Mode.NONE);
            m_ForceFocuses = new List<bool>(new bool[(int)Target.Max]);
            m_ForceFocuses.ForEach(x => x = false);
        }
    }
}
