/*
 * Stone golem knockdown state (id 20). Entering sets up the knockdown and plays its motion, and
 * Update then counts down 10 seconds before cross-fading to a stand-up animation. Once no
 * animation is playing, it recovers and idles. OnDamageReaction cuts the wait short with another
 * stand-up animation when Hp drops to 20% of MaxHp or below during the down step.
 */
using UnityEngine;

public class StoneGolemStateKnockDown : CharacterState
{
    private enum Step
    {
        Down,
        StundUp,
    }

    /// <summary>
    /// Starts at Down as the enum's default and is not reset in Start.
    /// </summary>
    private Step step;

    [HideInInspector]
    public float time = 0;

    private Monster_2001 golem;

    public StoneGolemStateKnockDown(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 20;
    }

    public override void OnEnter(IState prev_state)
    {
        golem = (Monster_2001)owner;
        golem.SetupKnockDown();
    }

    public override void Start()
    {
        golem.PlayMotionKnockDown();

        time = 10f;
    }

    public override IState Update()
    {
        switch (step)
        {
            case Step.Down:
                {
                    time -= Singleton<TimeManager>.I.DeltaTime3D;
                    if (time <= 0)
                    {
                        owner.animation.CrossFade("anm_12001205");
                        step = Step.StundUp;
                    }
                }
                break;

            case Step.StundUp:
                {
                    // Checks whether any animation is playing on the object, not only the stand-up
                    // clip.
                    if (!owner.animation.isPlaying)
                    {
                        golem.RecoverStandUp();
                        owner.Idle(false);
                    }
                }
                break;
        }

        return this;
    }

    public void OnDamageReaction()
    {
        if (step != Step.Down)
            return;

        // Hpゲージが一定量を下回っていたら
        if (0.2f >= (float)owner.Hp / (float)owner.MaxHp)
        {
            owner.animation.CrossFade("anm_12001206");
            step = Step.StundUp;
        }
    }

    public override void OnExit(IState next_state)
    {
    }
}
