/*
 * Base for timed status effects that are attached to a Character as components. Setup records the
 * owner and hit data, starts a ten-second timer and can spawn a visual effect under the owner's
 * status transform. Update counts the timer down using the 3D delta time and destroys the
 * component when it reaches zero. OnDestroy then releases the effect through EffectManager and
 * asks the owner to remove this status. Subclasses choose their effect and status ids in their own
 * Setup and expose their values through GetRate or their own getters.
 */
using UnityEngine;

public abstract class CharacterStatus : MonoBehaviour
{
    public float timer = 0;
    public Character owner = null;
    public EffectController effect = null;

    public int statusId = 0;
    public AttackTable.HitData hit;

    protected int effectId = -1;

    protected CharacterStatus()
    {
    }

    public virtual void Setup(Character owner, AttackTable.HitData hit)
    {
        // Passing 0 spawns no effect, because the three-argument overload only plays effects for
        // ids above zero.
        Setup(owner, hit, 0);
    }

    public virtual void Setup(Character owner, AttackTable.HitData hit, int effectId)
    {
        this.owner = owner;
        this.hit = hit;
        // Default lifetime in seconds; subclasses may overwrite it after calling this.
        timer = 10f;

        // For an id of zero or less, effectId keeps its initial -1, so OnEnable skips playing
        // anything.
        if (effectId > 0)
        {
            this.effectId = effectId;
            PlayEffect(effectId);
        }
    }

    protected void PlayEffect(int id)
    {
        // An existing effect is kept, so repeated calls do not stack instances.
        if (effect == null)
        {
            Transform parent = owner.statusTransform;
            effect = Singleton<EffectManager>.I.Create(effectId, parent);
            if (effect != null)
            {
                effect.Parent = parent;
                effect.isDependRotation = false;
            }
        }
    }

    protected void PlayEffectGround(int id)
    {
        if (effect == null)
        {
            Transform parent = owner.transform;
            effect = Singleton<EffectManager>.I.Create(effectId, parent);
            if (effect != null)
            {
                //	地面にエフェクトを描画したかったので確認用カーソルの子にして位置を整えている
                effect.Parent = owner.GetTargetCursorTransform();
                effect.LocalScale = Vector3.one * owner.GetWeakPointRadius();
                effect.isDependRotation = false;
            }
        }
    }

    /// <summary>
    /// Recreates the effect when the component is re-enabled, since OnDisable destroys it.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (effectId >= 0)
        {
            PlayEffect(effectId);
        }
    }

    protected virtual void OnDisable()
    {
        if (effect != null)
        {
            Singleton<EffectManager>.I.Destroy(effect);
            effect = null;
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        timer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (timer <= 0)
        {
            Destroy(this);
        }
    }

    protected virtual void OnDestroy()
    {
        if (effect != null)
        {
            if (effect.isManaged)
            {
                if (Singleton<EffectManager>.IsValid())
                {
                    Singleton<EffectManager>.I.Destroy(effect);
                }
            }
            else
            {
                // ここまでくると、エフェクトの整理が出来ていない
            }

            effect = null;
        }

        // 表示オーナーキャラクターのステータスから自身を削除する
        if (owner != null)
        {
            owner.RemoveStatus(this);
        }
    }

    public virtual float GetRate()
    {
        return 0f;
    }
}
