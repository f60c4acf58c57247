/*
 * Think loop for ordinary enemies. It senses, updates hate, picks the highest-hate target, then
 * writes that target into the AI asset's "Target" parameter so the runtime controller acts on it.
 * While thinking is disabled, the runtime controller is switched off, and the next enabled think
 * turns it back on.
 */
using UnityEngine;

public class EnemyAIController : AIControllerBase
{
    public EnemyAIController()
    {
    }


    protected override void Start()
    {
        this.targetMode = TargetMode.MaxHate;
        base.Start();
    }
    


    public override bool Thinking()
    {
        if (this.IsDisableThinking() == true)
        {
            if( aiRuntimeController != null)
                aiRuntimeController.enabled = false;

            return true;
        }
        
        this.UpdateSensorInside();

        this.UpdateHate();
       
        var curTarget = ChoiceTarget();
        this.UpdateTarget(curTarget);

        if( aiRuntimeController != null)
        {
            aiRuntimeController.enabled = true;

            if (aiRuntimeController.controller != null)
            {
                var Target = (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter("Target");
                // With no target the parameter is set to null, so the asset does not keep acting
                // on the previous target.
                if (owner.TargetObject)
                {
                    Target.Value = owner.TargetObject.gameObject;
                }
                else
                {
                    Target.Value = null;
                }
            }
        }

        return false;
            
    }

    public override void OnDamage(DamageData damage)
    {
        // The AI asset sees the damage before the base handling. Afterwards, an owner in state 2
        // is sent back to idle.
        if( aiRuntimeController != null)
            aiRuntimeController.InvokeDamage(damage);
        
        base.OnDamage(damage);

        if ( owner.StateContext.CurrentState.GetID() == 2)
        {
            owner.Idle(false);
        }
        
    }

    protected override void OnDestroy()
    {
        if (aiRuntimeController != null)
        {
            // The runtime controller is a separate component on the owner, so it is removed
            // explicitly here.
            GameObject.Destroy(aiRuntimeController);
            aiRuntimeController = null;
        }
    }
    
}
