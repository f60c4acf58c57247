/*
 * Runs one stage event through an AI controller asset, which Setup loads from the StageEvent
 * folder via ResourceManager or an asset bundle. Setup also writes comma-separated numbers into
 * the controller's Arg parameters. Update keeps the AI enabled only while StageManager is in the
 * playing state. Further checks report whether enemies are defeated, play time has passed or
 * treasure boxes are open, reading InGameManager, CharacterManager and StageManager. Tutorial
 * messages stop time and open dialogs, movies or a talk window with an animated finger, and reset
 * time when the player finishes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StageEventListener : MonoBehaviour
{
    public AIRuntimeController aiRuntimeController;

    public int result;

    UI_SimpleTalk m_SimpleTalk = null;
    UI_Finger m_Finger = null;

    static Dictionary<string, int> tutorialMessageStates;
    
    static System.Action heroSwitchCheck;
    static System.Action attackModeCheck;

    /// <summary>
    /// objectPath is relative to AISystem/StageEvent, so "Boss" loads
    /// AISystem/StageEvent/Boss.asset. Without asset bundles the full path goes to ResourceManager.
    /// With them, the asset model for the folder path is fetched and the file is loaded from its
    /// bundle.
    /// </summary>
    public void Setup(string objectPath, string args)
    {
        aiRuntimeController.originalController = null;
        
        string path = "AISystem/StageEvent";
        string filepath = path + "/" + objectPath + ".asset";

        if (!NetworkManager.UseAssetBundle)
        {
            aiRuntimeController.originalController = (global::AISystem.AIController)Singleton<ResourceManager>.I.Load(filepath);
        }
        else
        {
            AssetModel asset = Singleton<ResourceManager>.I.GetAssetModel(path);
            aiRuntimeController.originalController = (global::AISystem.AIController)asset.assetBundle.Load(filepath);
        }
        // SetAIController runs before args is examined, so the controller is installed even when
        // args is null or empty.
        aiRuntimeController.SetAIController();

        if (string.IsNullOrEmpty(args))
        {
            return;
        }
        // Entry n feeds parameter "Arg"+n, and num advances for every entry whether it parses or
        // not. So "1.5,x,3" sets Arg0 to 1.5, leaves Arg1 unchanged and sets Arg2 to 3.
        // float.TryParse here uses the current culture.
        string[] step2 = args.Split(',');
        int num = 0;
        string[] array = step2;
        foreach (var arg in array)
        {
            float param = 0f;
            if(float.TryParse(arg, out param))
            {
                string parameterName = "Arg" + num.ToString();
                AISystem.NamedParameter parameter = aiRuntimeController.GetParameter(parameterName);

                // Parameters the controller lacks are skipped. An existing one is cast straight to
                // FloatParameter, which throws if it is another parameter type.
                if (parameter != null)
                {
                    ((global::AISystem.FloatParameter)(object)parameter).Value = param;
                }
            }
            num++;
        }
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Checked every frame, so the AI stops whenever the stage leaves the playing state and
        // resumes when it returns.
        if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
        {
            this.aiRuntimeController.enabled = true;
        }
        else
        {
            this.aiRuntimeController.enabled = false;
        }
    }

    /// <summary>
    /// True when every enemy of every stage has hp at or below zero, and also true when there are
    /// no stages or no enemies.
    /// </summary>
    protected bool IsDestroyQuestEnemyAll() // Quest内の敵が全滅していればOK
    {
        foreach (KeyValuePair<int, InGameManager.Stage> stage in Singleton<InGameManager>.I.stages)
        {
            foreach (InGameManager.Enemy enemy in stage.Value.enemies)
            {
                if (enemy.questData.hp > 0)
                {
                    return false;
                }
            }
        }
        return true;
    }

    protected bool IsDestroyStageEnemyAll()
    {
        return Singleton<CharacterManager>.I.GetEnemies().Count <= 0 ? true : false;
    }

    public bool IsDestroyEnemyGroup(int groupId) // groupID内の敵が全滅していればOK
    {
        return (!Singleton<CharacterManager>.I.IsAliveEnemyGroup (groupId)) ? true : false;
    }

    /// <summary>
    /// enemyId is used as a position in the stage's enemy list, not matched against an ID field,
    /// and a position past the end throws.
    /// </summary>
    bool IsDestroyEnemy(int stageId, int enemyId)
    {
        List<InGameManager.Enemy> enemyList = Singleton<InGameManager>.I.stages[stageId].enemies;

        return (enemyList[enemyId].questData.hp <= 0) ? true : false;
    }

    /// <summary>
    /// Inclusive: with time 60, a timer of exactly 60 already counts as over.
    /// </summary>
    bool IsQuestPlayingTimeOver(float time) //プレイ時間がtime秒以上か判定
    {
        return (Singleton<InGameManager>.I.playingTimer >= time) ? true : false;
    }

    bool IsOpenTreasureBoxQuestAll()
    {
        foreach (KeyValuePair<int, InGameManager.Stage> stage in Singleton<InGameManager>.I.stages)
        {
            foreach (InGameManager.TreasureBox box in stage.Value.treasureBoxs)
            {
                if (!box.isOpened)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Limited to StageManager's current stage, and an empty box list gives true.
    /// </summary>
    bool IsOpenTreasureBoxStageAll()
    {
        List<InGameManager.TreasureBox> boxList = Singleton<StageManager>.I.CurrentStage.treasureBoxs;

        foreach (InGameManager.TreasureBox box in boxList)
        {
            if (!box.isOpened)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Boxes are matched by data.spawnId and the first match decides. An ID with no matching box
    /// reads as not opened.
    /// </summary>
    bool IsOpenTreasureBox(int stagetId, int treasureId)
    {
        List<InGameManager.TreasureBox> boxList = Singleton<InGameManager>.I.stages[stagetId].treasureBoxs;

        foreach (InGameManager.TreasureBox box in boxList)
        {
            if(box.data.spawnId == treasureId)
            {
                return box.isOpened;
            }
        }

        return false;
    }
    
    public void SetupTutorialMessage(string message)
    {
        Debug.Log("[Stage] recv AI message = " + message);

        OpenTutorialTalkEvent(message);
    }

    /// <summary>
    /// Unknown messages fall through and do nothing. The move and skill cases stop time, ask
    /// whether to watch a tutorial movie, and reset time either after the movie or at once on No.
    /// Only the move case also calls SetSleepTimeOutEnable(true, 15f) before resetting.
    /// </summary>
    public void OpenTutorialTalkEvent( string message )
    {
        switch(message)
        {
        case "tutorial ingame move":
            Singleton<TimeManager>.I.StopTimeScale();
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_MOVIE_MOVE), (Dialog.Result sel) => {
                if( sel == Dialog.Result.Yes ) {
                    PlayMovie("tutorial_move.mp4", () =>{
                            Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 15f);
                            Singleton<TimeManager>.I.ResetTimeScaleFromStop();
                        }
                    );
                } else {
                    Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 15f);
                    Singleton<TimeManager>.I.ResetTimeScaleFromStop();
                }
            });
            break;
        case "tutorial ingame skill":
            Singleton<TimeManager>.I.StopTimeScale();
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_MOVIE_SKILL), (Dialog.Result sel) => {
                if( sel == Dialog.Result.Yes ) {
                    PlayMovie("tutorial_skill.mp4", () =>{
                            Singleton<TimeManager>.I.ResetTimeScaleFromStop();
                        }
                    );
                } else {
                    Singleton<TimeManager>.I.ResetTimeScaleFromStop();
                }
            });
            break;
        case "tutorial ingame chara change":
            // Needs at least two player infos and uses the second. With fewer, player is null and
            // this case neither stops time nor opens anything.
            UI_InGamePlayer player = (Singleton<InGameManager>.I.InGameUI.playerInfos.Length >= 2)?Singleton<InGameManager>.I.InGameUI.playerInfos[1]:null;
            if( player != null ) {
                Singleton<TimeManager>.I.StopTimeScale();
                CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent.gameObject);
                var info1 = new UI_SimpleTalk.OpenInfo();
                
                var page1 = new UI_SimpleTalk.PageInfo();
                page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_QUEST_CHANGE_0);
                page1.SetCharacter(10400010);
                info1.m_PageInfos.Add(page1);
                
                var page2 = new UI_SimpleTalk.PageInfo();
                page2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_QUEST_CHANGE_1);
                page2.SetCharacter(10400010);
                // Negating y places page two's window on the opposite side from the default
                // position page one keeps.
                page2.m_WindowPos.y *= -1; // 逆に寄せておく
                // Page two's m_OnStart creates a finger and moves it in three chained tweens. It
                // goes 0.25 s up to 0.05 above the origin, 0.25 s back to the origin, then 0.5 s
                // to the player info's position, one second in all. ignoretimescale makes the
                // moves independent of Time.timeScale.
                page2.m_OnStart = new System.Action(()=>{
                    var finger = CreateFinger(Singleton<UIManager>.I.SystemGUIParent);
                    // 一定位置を、移動したり
                    var pos1 = Vector3.up*0.05f;//プレイヤーアイコンの少し上
                    var pos2 = Vector3.zero;
                    var touchPos = player.transform.position;//この周辺をタッチしたアニメーションに持っていく

                    finger.transform.position = Vector3.zero;
                    iTween.MoveTo(finger.gameObject, iTween.Hash("position", pos1, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true, "oncomplete",
                                                                    new System.Action(()=>
                                                                        {
                                                                            iTween.MoveTo(finger.gameObject, iTween.Hash("position", pos2, "time", 0.25f, "easetype", iTween.EaseType.easeInQuad, "ignoretimescale", true, "oncomplete",
                                                                                                                         new System.Action(()=>
                                                                                                                                           {
                                                                                                                                               iTween.MoveTo(finger.gameObject, iTween.Hash("position", touchPos, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true));
                                                                                                                                           }
                                                                                                )
                                             ));
                                                                        }
                                              )
                                 ));
                });
                
                info1.m_PageInfos.Add(page2);
                // When the talk finishes, the finger is destroyed, time is reset and the talk
                // window is destroyed, undoing everything this case set up.
                m_SimpleTalk.Open(info1, () => {
                    DestroyFinger();
                    Singleton<TimeManager>.I.ResetTimeScaleFromStop();
                    DestroySimpleTalk();
                }); // 表示の終了通知だけ
            }
            break;
        }
    }
    
    /// <summary>
    /// After each playback the player is asked whether to watch again. Yes calls PlayMovie again
    /// with the same callback, while No runs onComplete if it is not null, so onComplete runs once
    /// however many replays there are.
    /// </summary>
    void PlayMovie( string movieName, System.Action onComplete ) {
        Handheld.PlayFullScreenMovie(movieName, Color.black, FullScreenMovieControlMode.Hidden);
        
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_MOVIE_AGAIN), (Dialog.Result sel) => {
            if( sel == Dialog.Result.Yes ) {
                PlayMovie(movieName, onComplete);
            } else if( onComplete != null ) {
                onComplete();
            }
        });
    }

    /// <summary>
    /// Any previous talk window is destroyed first, so m_SimpleTalk holds at most one instance. The
    /// prefab is loaded from Resources, and its local scale is reset to one after parenting.
    /// </summary>
    UI_SimpleTalk CreateSimpleTalk(GameObject parent) {
        DestroySimpleTalk();
        var go = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        go.transform.parent = parent.transform;
        go.transform.localScale = Vector3.one;
        m_SimpleTalk = go.GetComponent<UI_SimpleTalk>();
        return m_SimpleTalk;
    }

    void DestroySimpleTalk() {
        if( m_SimpleTalk != null ) {
            GameObject.Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// Same single-instance rule as CreateSimpleTalk, and the finger is also placed at its parent's
    /// local origin.
    /// </summary>
    UI_Finger CreateFinger(GameObject parent) {
        DestroyFinger();
        var go = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        go.transform.parent = parent.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        m_Finger = go.GetComponent<UI_Finger>();
        return m_Finger;
    }
    
    /// <summary>
    /// Does nothing when no finger exists, and clears the field so a later call does not destroy it
    /// again.
    /// </summary>
    void DestroyFinger() {
        if( m_Finger != null ) {
            GameObject.Destroy(m_Finger.gameObject);
            m_Finger = null;
        }
    }
    
}
