/*
 * Boss whose IsDiving flag decides whether Idle enters the underwater idle state, and which jump
 * setting and effects TunamiJump uses. A tidal-wave sequence runs as a chain of iTween callbacks.
 * PlayTunamiBack moves a back wave along a path, and its completion calls PlayTunamiFront. That
 * method's per-frame update moves a front wave downward and, part way through, scatters obstacles
 * and removes the back wave; its completion then destroys the front wave. Obstacles are counted
 * and placed through the StageManager's stage objects and stage events.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster_2000 : BossMonster
{
    public static int TunamiJumpSkillId = 12000203;

    public enum StateID : int
    {
        Jump = 20,
        // ジャンプ
        IdleWaterDive,
        // 水中で出現
        KnockDown,
        // 倒れている.
        Max,
    }

    [HideInInspector]
    public Material baseMaterial;

    /// <summary>
    /// 潜っているかどうか
    /// </summary>
    public bool IsDiving { get; set; }

    private GameObject tunamiBack;
    private GameObject tunamiFront;

    /// <summary>
    /// 津波が画面外にでているかどうか
    /// </summary>
    private bool isScreenOver = false;

    //---------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // Caches the material of the child named body, so Awake needs a child with that name and a
        // renderer or this line throws.
        baseMaterial = myTransform.FindChild("body").renderer.material;
        IsDiving = false;
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// タヌキ起きあがり.
    /// </summary>
    public void PlayMotionKnockDown()
    {
        animation.Stop();
        animation.Play("anm_12000201");
    }

    /// <summary>
    /// タヌキジャンプ移動.
    /// </summary>
    public void TunamiJump()
    {
        KingCrabStateTunamiJump state = new KingCrabStateTunamiJump(this);

        // TunamiJump must be called while the current state is a CharacterStateAction, because the
        // cast and the action lookup read the playing ActionObject's event times from it.
        CharacterStateAction actionState = (CharacterStateAction)StateContext.CurrentState;
        ActionObject actionObject = actionState.actions[actionState.nowPlayingActionId].aot.currentActionObj;
        // isDive is always set to the opposite of IsDiving at the time of the call.
        if(IsDiving)
        {
            state.isDive = false;
        }
        else
        {
            state.isDive = true;
        }
        // ジャンプ始め〜着地まで
        state.moveTime = actionObject.events[1].time - actionObject.events[0].time;

        StateContext.SetState(state);
        ActingAction = ActingActionMode.Normal;

        // 起きあがるエフェクト
        if(IsDiving)
        {
            Singleton<EffectManager>.I.Create(172, rootTransform);

            // すごい水しぶき
            EffectController splash = Singleton<EffectManager>.I.Create(173, rootTransform);
            // Only this second effect is parented to the root and given a 1-second lifetime; the
            // first is left with its defaults.
            if(splash != null)
            {
                splash.Parent = rootTransform;
                splash.SetLifeTime(1.0f);
            }
        }
    }

    /// <summary>
    /// ジャンプ移動の終わり.
    /// </summary>
    public void TunamiJumpEnd()
    {
    }
    /// <summary>
    /// 潜っている状態から.
    /// キングクラブ通常
    /// </summary>
    public void IdleWaterDive() 
    {
        StateContext.SetState(new KingCrabStateIdleWaterDive(this));
    }
    /// <summary>
    /// 待機
    /// </summary>
    public override void Idle(bool isSkillWaitingMode = false)
    {
        // While diving the boss stays in the underwater idle state, and isSkillWaitingMode is
        // passed on only when it is surfaced.
        if(IsDiving)
        {
            IdleWaterDive();
        }
        else
        {
            base.Idle(isSkillWaitingMode);
        }
    }

    //---------------------------------------------------------
    // 特殊
    
    /// <summary>
    /// TunamiBack用の押し戻し演出
    /// </summary>
    public void PlayTunamiBack()
    {
        tunamiBack = (GameObject)Instantiate(Resources.Load("Common/Prefabs/TunamiBack"));
        tunamiBack.transform.position = myTransform.position;

        Vector3 pA = myTransform.position;
        Vector3 pB = Singleton<CameraManager>.I.root3D.transform.position + Vector3.up * 3;
        // Three-point path covered in 0.5 seconds: start at the boss, rise 7 units, then end 3
        // units above the 3D camera root.
        Vector3[] points = new Vector3[]{pA, pA + Vector3.up * 7 ,pB};
        iTween.MoveTo(tunamiBack, iTween.Hash(
            "path", points,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeOutQuad,
            "oncomplete", "PlayTunamiFront",
            "oncompletetarget", gameObject
        ));
        // 押し戻しエフェクト
        Singleton<EffectManager>.I.Create(172, rootTransform);
        // 画面揺らす
        Singleton<StageManager>.I.mainCamera.Shake(new Vector3(0.03f, 0.0f, 0.0f), 2f);
    }

    /// <summary>
    /// TunamiFront用の波演出
    /// </summary>
    public void PlayTunamiFront()
    {
        tunamiFront = (GameObject)Instantiate(Resources.Load("Common/Prefabs/TunamiFront"), new Vector3(0, 1, 1), Quaternion.identity);
        tunamiFront.renderer.material.mainTextureScale = new Vector2(2, 2);
        tunamiFront.transform.position = new Vector3(0, 1, 1);
        // Drives value from 0 to 1 over one second. OnUpdateTunamiFront and OnCompleteTunamiFront
        // are invoked by name on this GameObject, so renaming them breaks the sequence.
        iTween.ValueTo(tunamiFront, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", 1f,
            "easetype", iTween.EaseType.linear,
            "onupdate", "OnUpdateTunamiFront",
            "onupdatetarget", gameObject,
            "oncomplete", "OnCompleteTunamiFront",
            "oncompletetarget", gameObject
        ));

        // Reset here so the obstacle drop in OnUpdateTunamiFront fires only once per wave.
        isScreenOver = false;
    }

    /// <summary>
    /// TunamiFrontの更新コールバック
    /// </summary>
    private void OnUpdateTunamiFront(float value)
    {
        // Moves the wave from y 3 down to y -10. At value 0.4 the wave is at y = 3 - 13 × 0.4 =
        // -2.2.
        tunamiFront.transform.position = Vector3.Lerp(new Vector3(0, 3, 1), new Vector3(0, -10, 1), value);

        // 津波が画面外に出たら障害物を出す
        if (!isScreenOver && value >= 0.4f)
        {
            StrewObstacle();

            // 押し戻し自体を消す
            Destroy(tunamiBack);
            tunamiBack = null;

            isScreenOver = true;
        }
    }

    /// <summary>
    /// ステージ上にある障害物を取得する.
    /// </summary>
    public List<StageObject> GetObstacles()
    {
        List<StageObject> obstacles = new List<StageObject>();
        foreach (StageObject stageObject in Singleton<StageManager>.I.stageObjects)
        {
            // Matches by substring of the object name, so any object whose name contains one of
            // these ids counts.
            if (stageObject.name.Contains("obj_00060012") || stageObject.name.Contains("obj_00060013") || stageObject.name.Contains("obj_00040012"))
            {
                obstacles.Add(stageObject);
            }
        }
        return obstacles;
    }

    /// <summary>
    /// 障害物をばらまく
    /// </summary>
    private void StrewObstacle()
    {
        // ステージ上の障害物リストを取得する.オブジェクトID 60012, 60013, 40012
        // 障害物の数があらかじめ決めた数以上だったら置かないように
        List<StageObject> obstacles = GetObstacles();
        // Caps the field at 10 obstacles: with 10 or more present, nothing is scattered.
        if (obstacles.Count >= 10)
        {
            return;
        }

        // 生成位置候補をシャッフルする
        List<StageEvent> pos = Singleton<StageManager>.I.SearchEvents(1);
        // Collects candidate positions already occupied by an obstacle, compared with Vector3
        // equality, so they can be removed before shuffling.
        List<StageEvent> hitList = new List<StageEvent>();
        foreach (StageObject obstacle in obstacles)
        {
            foreach (StageEvent p in pos)
            {
                if (obstacle.myTransform.position == p.myTransform.position)
                {
                    hitList.Add(p);
                    break;
                }
            }
        }

        foreach (var a in hitList)
        {
            pos.Remove(a);
        }

        // Fisher-Yates shuffle: walks from the last index down to 1 and swaps each entry with a
        // random index from 0 to s inclusive.
        for (int s = pos.Count - 1; s > 0; --s)
        {
            int r = Random.Range(0, s + 1);
            StageEvent tmp = pos[s];
            pos[s] = pos[r];
            pos[r] = tmp;
        }

        // 生成数を決める
        int createNum = Mathf.Min(Random.Range(1, 3), pos.Count - 1);
        // The integer Random.Range(1, 3) yields 1 or 2, capped at one less than the free
        // positions. For example, 2 free positions allow at most 1 object. One free position gives
        // 0 and returns here, while an empty list gives -1, which skips the loop below.
        if (createNum == 0)
        {
            return;
        }

        // (まとめて生成する)
        // 種類を決める.「クラゲ : ウニ : がれき」= 4：4：2
        int[] objIds = new int[] { 60012, 60013, 40012 };
        for (int i = 0; i < createNum; ++i)
        {
            // 回転
            Transform trans = pos[i].myTransform;
            // per runs from 0 to 99: values 0-39 pick index 0, 40-79 pick index 1 and 80-99 pick
            // index 2. For example, per 85 picks 40012.
            int per = Random.Range(0, 100);
            int kindCount = 0;
            if (per < 40) { kindCount = 0; }
            else if (per < 80) { kindCount = 1; }
            else { kindCount = 2; }
            // スライム障害物実体化
            StageObject obj = Singleton<StageManager>.I.PopPlacementObject(objIds[kindCount], trans.position, Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f), trans.localScale, -1, -1);
            // The jellyfish and urchin are cast to their component types, and their attack spheres
            // are set to ignore collision with this boss's collider. The third kind gets no such
            // setup.
            if (kindCount == 0) // クラゲ
            {
                ElectricJellyfish jelly = ((ElectricJellyfish)obj);
                Physics.IgnoreCollision(this.collider, jelly.attackSphere);
            }
            else if (kindCount == 1) // うに
            {
                SeaUrchin urchin = ((SeaUrchin)obj);
                Physics.IgnoreCollision(this.collider, urchin.attackSphere);
            }
        }
    }

    /// <summary>
    /// TunamiFrontの終了コールバック
    /// </summary>
    private void OnCompleteTunamiFront()
    {
        // Stops any remaining tween on the front wave before destroying it.
        iTween.Stop(tunamiFront);
        Destroy(tunamiFront);
        tunamiFront = null;
    }

    /// <summary>
    /// ダウンする
    /// </summary>
    public void KnockDown()
    {
        // Skips re-entering when already in the knock-down state, so repeated calls do not restart
        // it.
        if (StateContext.CurrentState.GetID() != (int)CharacterState.Tag.KnockDown)
        {
            StateContext.SetState(new KingCrabStateKnockDown(this));
            ActingAction = ActingActionMode.Normal;
        }
   }
}
