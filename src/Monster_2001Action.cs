/*
 * Motion-driven attacks for the same boss, each taking its arguments as plain values or object
 * arrays. They cover camera shakes, a volley of five falling rocks, a fan-shaped howl, a rock pile
 * raised under the target after a delay, and a catch-and-slam sequence. CatchChara puts nearby
 * characters into a predation state, and OnCatchTarget records them and parents them to the
 * catching bone. Stump then damages them along with other nearby characters, and ReleaseChara
 * throws them out. The howl area made by CreateAreaFan and the isAttracted flag are shared with
 * Update and SetupKnockDown in the other half of the class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Monster_2001 : BossMonster
{
    #region - モーション用メソッド -
    /// <summary>
    /// 地震
    /// </summary>
    private void Shake()
    {
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake(new Vector3(0.0f, 0.1f, 0.0f), 0.5f);
    }

    /// <summary>
    /// 岩降り注ぐ攻撃
    /// </summary>
    private void Falling()
    {
        //地震
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake(new Vector3(0.0f, 0.1f, 0.0f), 3f);
        float height = 8;
        // One of the five rocks, picked at random, is aimed straight at the target's weak point.
        // With no target, -1 means every rock lands at a random offset around the boss.
        int targetId = TargetObject != null ? Random.Range(0,5) : -1;
        // 岩振らせる
        for (int i = 0; i < 5; ++i)
        {
            GameObject collision = (GameObject)Instantiate(Resources.Load("Weapon/Prefabs/Bullet/wep_blt_00000003"));
            collision.transform.parent = Singleton<StageManager>.I.fieldRoot.transform;
            AttackCollision ac = collision.AddComponent<AttackCollision>();
            BoxCollider bc = (BoxCollider)collision.GetComponent(typeof(BoxCollider));
            // The first value grows by 0.25 per rock, from 2.5 for the first to 3.5 for the fifth,
            // in step with the 0.25-second stagger of the fall below. The attack value is 100.
            ac.SetCollisionData(2.5f + (i * 0.25f), bc.center, bc.size, 100, Hit);
            ac.attacker = this; // 主を手動で設定する
            Vector3 targetPos = TargetObject != null ? TargetObject.GetWeakPointTransform(null).position : myTransform.position;
            targetPos.y = height;
            // ヘイトをあわせる
            if ( i == targetId )
            {
                collision.transform.position = targetPos;
            }
            else
            {
                // The other rocks land 2 to 4 units from the aim point, in a random horizontal
                // direction.
                collision.transform.localPosition = targetPos + Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0) * (Vector3.forward * Random.Range(2.0f, 4.0f));
            }
            collision.transform.localRotation = Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0);
            collision.transform.localScale = Vector3.one * 4.0f;
            // Rock i starts falling after i × 0.25 s and takes 2 s, so the fifth rock lands 3 s
            // after the call.
            iTween.MoveTo(collision, iTween.Hash(
                "y", 0f,
                "time", 2f,
                "delay", (i * 0.25f),
                "easetype", iTween.EaseType.easeInQuart,
                "oncomplete", string.Empty
            ));
        }
    }

    /// <summary>
    /// 吸い込み開始
    /// </summary>
    private void Attracted(bool isValid)
    {
        // Read every frame in Update; Howling and SetupKnockDown also clear it.
        isAttracted = isValid;
    }

    /// <summary>
    /// 叫びにより攻撃
    /// </summary>
    private void Howling(int attackID)
    {
        if (howlingArea != null)
        {
            // Characters are gathered before the AttackCollision is added, and each one is hurt
            // directly through BeHurt at its weak point.
            List<Character> characters = howlingArea.GetCharactersInside(howlingArea.FilterOwner);
            AttackCollision ac = howlingArea.gameObject.AddComponent<AttackCollision>();
            ac.attacker = this;
            ac.attack.IsFlying = true;
            ac.SetCollisionData(1, AttackValue, Hit);
            if (currentAttack != null) ac.hit = currentAttack.hitDatas[attackID];
            foreach (Character target in characters)
            {
                target.BeHurt(target.GetWeakPointTransform(this).gameObject, ac);
            }

            // 地震
            Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake(new Vector3(0.0f, 0.1f, 0.0f), 1.5f);
        }

        // Attraction always ends with the howl, whether or not a fan area exists.
        isAttracted = false;
    }

    /// <summary>
    /// ターゲットのカーソルを上に表示させるか調べる位置
    /// </summary>
    public override Transform GetTargetCursorTransform()
    {
        return GetWeakPointTransform(null);
    }

    /// <summary>
    /// 扇状の範囲を作る
    /// </summary>
    private void CreateAreaFan(object[] args)
    {
        // args are [0] a bool for on or off, [1] a float angle and [2] a float radius; the last
        // two are read only when turning on.
        bool isOn = (bool)args[0];

        if (isOn)
        {
            // Any existing area is destroyed first, so at most one howl area exists at a time.
            if (howlingArea != null)
            {
                Destroy(howlingArea.gameObject);
                howlingArea = null;
            }

            float angle = (float)args[1];
            float radius = (float)args[2];

            howlingArea = CreateAngleArea(angle, radius, 0, Color.red);
        }
        else if(howlingArea != null)
        {
            Destroy(howlingArea.gameObject);
            howlingArea = null;
        }
    }

    /// <summary>
    /// キャラクターを捕まえる
    /// </summary>
    private void CatchChara(object[] args)
    {
        string boneName = (string)args[0];
        float radius = (float)args[1];

        // The stomach collider stays off for the whole catch until Stump turns it back on.
        weakCollisionBody.enabled = false;
        // The list is refilled by OnCatchTarget, not here; this method only switches characters
        // into the predation state.
        catchCharas.Clear();
        catcherTransform = SearchTransform(boneName);
        if(catcherTransform == null)
        {
            return;
        }

        // The catch zone is centred halfway between the boss root and the catching bone. For
        // example, a root at (0,0,0) and a bone at (0,2,4) give a centre of (0,1,2).
        Vector3 areaCenter = (myTransform.position + catcherTransform.position) * 0.5f;
        List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
        foreach (var friend in friends)
        {
            // ユーザキャラだけが対処
            if (!friend.IsOriginal
                && !friend.IsStandalone)
            {
                continue;
            }

            // 捉えられる中心から半径内なら捕食状態へ遷移する
            Vector3 pos = friend.GetCenterPosition() - areaCenter;
            // Compares squared distances: with radius 3, anyone whose center is under 3 units away
            // (sqrMagnitude < 9) is caught.
            if (pos.sqrMagnitude < radius * radius)
            {
                // エネミーのペットはダメージは受ける
                CharacterStatePredation state = new CharacterStatePredation(friend);
                state.PreyingObject = this;

                friend.StateContext.SetState(state);
            }
        }
    }

    /// <summary>
    /// キャラクター解放
    /// </summary>
    private void ReleaseChara()
    {
        foreach( var chara in catchCharas)
        {
            // ユーザキャラだけが対処
            if (!chara.IsOriginal
                && !chara.IsStandalone)
            {
                continue;
            }

            Vector3 position = chara.myTransform.position - myTransform.position;
            position.y = 0; position.Normalize();
            // Knocks each caught character away from the boss, horizontally, with a vector of
            // length 4.
            chara.DamageBlast(position * 4);
        }
        catchCharas.Clear();
    }

    /// <summary>
    /// 攻撃、引力解除
    /// </summary>
    private void Stump(object[] args)
    {
        // 詠唱内から取得。
        int attackId = (int)args[0];
        // args are [0] the attack id, [1] the bone name and [2] the radius, with the same zone
        // layout as CatchChara.
        string boneName = (string)args[1];
        float radius = (float)args[2];
        
        // 吸い込んでいたキャラクター
        catcherTransform = SearchTransform(boneName);

        // 攻撃範囲の中心
        Vector3 areaCenter = (myTransform.position + catcherTransform.position) * 0.5f;

        // 攻撃範囲内のキャラクタ
        List<Character> characters = new List<Character>();

        if (null != catcherTransform)
        {
            List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
            foreach (var friend in friends)
            {
                // ユーザキャラだけが対処
                if (!friend.IsOriginal
                    && !friend.IsStandalone)
                {
                    continue;
                }
                
                // Caught characters are always hit, whatever their distance; others are hit only
                // inside the radius.
                if (0 <= catchCharas.IndexOf(friend))
                {
                    characters.Add(friend);                    
                }
                else
                {
                    // 捉えられる中心から半径内なら対象へ
                    Vector3 pos = friend.GetCenterPosition() - areaCenter;
                    if (pos.sqrMagnitude < radius * radius)
                    {
                        characters.Add(friend);
                    }
                }
            }
        }

        // ここでのコリジョンはダミー
        AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject
            , currentAttack
            , attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);

        foreach (var chara in characters)
        {
            chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, ac);
        }

        // Release comes after the damage, so caught characters are hurt before being thrown out,
        // and the stomach collider is then re-enabled.
        ReleaseChara();
        weakCollisionBody.enabled = true;
    }

    /// <summary>
    /// ターゲット位置に岩を出す
    /// </summary>
    public void CreatePile(object[] args)
    {
        if (null == TargetObject)
        {
            return;
        }

        float startWait = (float)args[0];
        float endWait = (float)args[1];
        // The target's position is captured now, so the rock rises where the target stood at call
        // time even if it moves during startWait.
        StartCoroutine(ProcessPilie(TargetObject.myTransform.position, startWait, endWait));
    }

    /// <summary>
    /// ロックオン対象位置への設置処理
    /// </summary>
    private IEnumerator ProcessPilie(Vector3 pos, float startWait, float endWait)
    {
        // 待機時間
        yield return new WaitForSeconds(startWait);
        // 岩が盛り上がるＳＥ
        Singleton<SoundManager>.I.Play(SoundManager.SE.se_as_12001101_2, false, 0.0f);
        // Placement id 30013 must produce a RisingRock for this cast. The rock gets this boss as
        // its owner, endWait as its Wait and the first hit data of attack 12001005.
        RisingRock rockObject = (RisingRock)Singleton<StageManager>.I.PopPlacementObject(30013, pos, Quaternion.identity, Vector3.one, -1, -1);
        rockObject.Owner = this;
        rockObject.Wait = endWait;
        rockObject.HitData = AttackTable.Datas[12001005].hitDatas[0];
    }

    /// <summary>
    /// 怒る.
    /// </summary>
    protected override void Angry(float time)
    {
        // Replaces the base anger with a dedicated state set up with the duration; BaseAngry still
        // lets outside code run the base behaviour.
        StoneGolemStateGetAngry state = new StoneGolemStateGetAngry(this);
        state.Setup(time);
        StateContext.SetState(state);
    }

    /// <summary>
    /// base周りの処理を強制的に走らせる
    /// </summary>
    public void BaseAngry(float time)
    {
        base.Angry(time);
    }

    #endregion

    #region - ICatchable -
    public void OnCatchTarget(Character target)
    {
        // Only original or standalone characters are remembered for release, but every target is
        // frozen in idle with its controller off and pinned 0.5 units up.
        if(target.IsOriginal || target.IsStandalone)
        {
            catchCharas.Add(target);
        }

        target.PlayMotionIdle();
        target.characterController.enabled = false;
        // 取り込まれる位置に調整する.
        if(catcherTransform != null)
        {
            target.myTransform.parent = catcherTransform;
        }
        target.myTransform.localPosition = new Vector3(0f, 0.5f, 0f);
    }

    public void OnReleaseTarget(Character target)
    {
        // Reparents the character under the friend root and re-enables its character controller.
        target.myTransform.parent = Singleton<CharacterManager>.I.FriendRoot.transform;
        target.characterController.enabled = true;
    }
    #endregion
}
