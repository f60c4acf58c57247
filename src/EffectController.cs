/*
 * Controls one visual effect object. It gathers the particle systems, sprite animations, legacy
 * Animation and Animator under it. In Update it either hands itself to EffectManager.Destroy, once
 * all playback has ended or the life counter has run out, or keeps it placed relative to a logical
 * Parent. While managed, Update moves the transform under Parent to reapply stored offsets, and
 * LateUpdate moves it back under the EffectManager transform; the local property setters follow
 * the same move, set and return pattern. Billboarding toward the 3D camera root runs last in
 * Update.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class EffectController : MonoBehaviour
{
    /// <summary>
    /// Update rotates the effect only for XZ and XYZ; None and Max leave rotation alone.
    /// </summary>
    public enum BillBoard { None, XZ, XYZ, Max }

    public Transform myTransform;

    //! 管理下にあるかどうか
    [HideInInspector]
    public bool isManaged = false;

    //! 表示中のパーティクルリストアップ
    private List<exSpriteAnimation> sprAnims;
    private List<ParticleSystem> particles;
    private Animation anime;

    private Animator animatorCache;
    public BillBoard billBoard = BillBoard.None;
    
    // Parent
    private Transform parentPosture;

    // 生存時間（ 初期値)
    [SerializeField]
    private float time = float.PositiveInfinity;

    // 生存時間を表すカウンター
    private float timeCounter = float.PositiveInfinity;

    // EffectID
    private int id = -1;

    /// <summary>
    /// Stored offsets relative to parentPosture, or world values when it is null (scale is always
    /// local). Update reapplies them every frame while managed.
    /// </summary>
    private Vector3 localPosition = Vector3.zero;
    private Quaternion localRotation = Quaternion.identity;
    private Vector3 localScale = Vector3.one;

    // EffectResourceに登録された設定を良くするためのフラグ
    public bool isDependPosition = true;
    /// <summary>
    /// With isDependPosition above, each flag chooses whether that component is applied relative to
    /// Parent (true) or relative to the EffectManager transform (false) in Update.
    /// </summary>
    public bool isDependRotation = true;
    public bool isDependScale = true;

    public int Id
    {
        get { return id; }
        set { id = value; }
    }


    /// <summary>
    /// Effect終了後に自動的に削除される
    /// </summary>
    public bool IsAutoDestroy { get; set; }

    public Transform Parent
    {
        get
        {
            return parentPosture;
        }

        set
        {
            // Passing the EffectManager's own transform counts as having no logical parent.
            if(value == Singleton<EffectManager>.I.transform)
            {
                parentPosture = null;
            }
            else
            {
                parentPosture = value;
            }
            if (parentPosture != null)
            {
                // Assigning transform.parent keeps the world pose, so the local values read next
                // are the current offsets from the new parent.
                myTransform.parent = parentPosture;
                localScale = myTransform.localScale;
                localRotation = myTransform.localRotation;
                localPosition = myTransform.localPosition;
            }
            else
            {
                localScale = myTransform.localScale;

                localRotation = myTransform.rotation;
                localPosition = myTransform.position;
            }

        }
    }


    public Vector3 LocalPosition
    {
        get
        {
            return localPosition;
        }

        set
        {
            // Placing the transform under parentPosture (or at the root when it is null) makes the
            // local assignment relative to it. The transform then returns under EffectManager,
            // keeping the resulting world pose.
            myTransform.parent = parentPosture;
            {
                localPosition = myTransform.localPosition = value;
            }
            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
    }


    public Quaternion LocalRotation
    {
        get
        {
            return localRotation;
        }

        set
        {
            myTransform.parent = parentPosture;
            {
                localRotation = myTransform.localRotation = value;
            }
            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
    }


    public Vector3 LocalScale
    {
        get
        {
            return localScale;
        }

        set
        {
            myTransform.parent = parentPosture;
            {
                localScale = myTransform.localScale = value;
            }
            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
    }


    public Vector3 Position
    {
        get
        {
            // Reapplies the stored offset under Parent and reads the world result; the transform
            // stays under Parent afterwards.
            myTransform.parent = Parent;
            myTransform.localPosition = localPosition;

            return myTransform.position;
        }
        set
        {
            if (Parent != null)
            {
                myTransform.parent = Parent;
            }

            myTransform.position = value;

            localPosition = myTransform.localPosition;

            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
    }


	void Awake()
	{
	    myTransform = transform;
        // sprAnims stays null when no sprite animations exist, while particles is always a list,
        // possibly empty.
        var spr_anims = GetComponentsInChildren<exSpriteAnimation>();
        if(spr_anims.Length > 0)
        {
            sprAnims = new List<exSpriteAnimation>(spr_anims);
        }
        particles = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
        anime = GetComponentInChildren<Animation>();
        animatorCache = GetComponent<Animator>();
    }

    /// <summary>
    /// 生存時間設定 ( 基本固定時間後に消えます)
    /// </summary>
    public void SetLifeTime(float lt)
    {
        // time starts at positive infinity, so without this call auto destruction waits only on
        // playback. For example, SetLifeTime(2) destroys an auto-destroy effect after 2 seconds of
        // DeltaTime3D, even if its particles still loop.
        time       = lt;
        timeCounter = time;
    }



    /// <summary>
    /// start
    /// </summary>
    void Start () 
    {
        // カウンター初期化
        timeCounter = time;
	}
	
	/// <summary>
	/// update
	/// </summary>
	public void Update () 
    {
        // 時間定過ぎたらDestroyチェック
        timeCounter -= Singleton<TimeManager>.I.DeltaTime3D;
        // The effect keeps waiting while any of these is true: a particle system is alive, a
        // sprite animation or the legacy Animation is playing, or the Animator state loops, has
        // not reached normalizedTime 1, or is in a transition.
        if (IsAutoDestroy)
        {
            bool isWaiting = false;
            if (particles.Count > 0)
            {
                foreach (var ps in particles)
                {
                    if (ps.IsAlive())
                    {
                        isWaiting = true;
                        break;
                    }
                }
            }

            if (sprAnims != null)
            {
                foreach (var sa in sprAnims)
                {
                    if (sa.IsPlaying(string.Empty))
                    {
                        isWaiting = true;
                        break;
                    }
                }
            }

            if (anime != null)
            {
                if (anime.isPlaying)
                {
                    isWaiting = true;
                }
            }

            if (animatorCache != null && animatorCache.isActiveAndEnabled && animatorCache.runtimeAnimatorController != null)
            {
                var stateInfo = animatorCache.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.loop || stateInfo.normalizedTime < 1f || animatorCache.IsInTransition(0))
                {
                    isWaiting = true;
                }
            }

            // An expired life counter overrides every playback check.
            if (timeCounter <= 0)
            {
                isWaiting = false;
            }
            if (!isWaiting)
            {
                Singleton<EffectManager>.I.Destroy(this);
                return;
            }
        }


        if (isManaged)
        {
            // While managed, the effect first moves under Parent so the dependent components are
            // applied as offsets from it.
            if (Parent != null)
            {
                myTransform.parent = Parent;                
            }
             if (isDependScale)
             {
                 myTransform.localScale = localScale;
             }
             if (isDependRotation)
             {
                 myTransform.localRotation = localRotation;
             }
             if (isDependPosition)
             {
                 myTransform.localPosition = localPosition;
             }

            // Independent components are applied after moving under the EffectManager transform,
            // so their stored values act relative to it. The dependent ones set above keep their
            // world result, because reparenting preserves the world pose.
            if (!isDependScale || !isDependRotation || !isDependPosition)
            {
                if (Singleton<EffectManager>.IsValid())
                {
                    myTransform.parent = Singleton<EffectManager>.I.transform;
                    {
                        if (!isDependScale)
                        {
                            myTransform.localScale = localScale;
                        }

                        if (!isDependRotation)
                        {
                            myTransform.localRotation = localRotation;
                        }
						
						if (!isDependPosition)
						{
	                        myTransform.localPosition = localPosition;
						}
                    }
                }
            }
        }

        switch (billBoard)
        {
            case BillBoard.None:
                break;

            case BillBoard.XZ:
                {
                    // Flattening the camera root position to the effect's height keeps XZ
                    // billboards upright, turning them only around the vertical axis.
                    var dir = Singleton<CameraManager>.I.root3D.transform.position;
                    dir.y = myTransform.position.y;

                    myTransform.rotation = Util.LookRotation(dir - myTransform.position);
                }
                break;

            case BillBoard.XYZ:
                myTransform.rotation = Util.LookRotation(Singleton<CameraManager>.I.root3D.transform.position - myTransform.position);
                break;
        }
	}

    void OnDisable()
    {
        // Disabling a managed effect hands it to EffectManager.Destroy; the check skips this when
        // the manager singleton is not valid.
        if (isManaged && Singleton<EffectManager>.IsValid())
        {
            Singleton<EffectManager>.I.Destroy(this);
        }
    }

    void LateUpdate()
    {
        // EffectManagerの下に入れておく
        if (isManaged && Singleton<EffectManager>.IsValid())
        {
            // Returns the effect under the EffectManager after Update has moved it under Parent.
            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
    }

    /// <summary>
	/// autoバイブル用アクセスポイント
	/// </summary>
	public void PlayDefault()
	{
        // Restarts the legacy Animation and the sprite animations and resets the life counter;
        // particle systems are not restarted here.
        gameObject.SetActive(true);
        if (anime != null)
        {
            anime.Play();
        }
        if (sprAnims != null)
        {
            foreach (var sa in sprAnims)
            {
                sa.PlayDefault();
            }
        }

        timeCounter = time;
	}
}
