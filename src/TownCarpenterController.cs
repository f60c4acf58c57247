/*
 * Walks a carpenter character from the city base to a target building, lifts it onto the roof to
 * work, and later walks it back into the base and hides it. StartBuilding, StartWorking and
 * ReturnBackCityBase are called from outside to set the step, and Thinking advances movement steps
 * by distance checks each tick. The owner is cast to Monster_0008 for jumping and working, so it
 * must be one.
 */
using UnityEngine;

public class TownCarpenterController : ControllerBase
{
    public enum StepID
    {
        Appar,
        MoveToTargetBuilding,
        MoveToTargetTop,        // 家の屋根
        Working,
        ReturnToAjito,
        ReturnToCenter,
        Idle,
    }

    private StepID step;
    public Building targetHouse;

    public StageObject move_target;

    public TownCarpenterController()
    {
    }

    public StepID Step
    {
        set { step = value; }
        get { return step; }
    }

    /// <summary>
    /// MoveToTargetTop and Working do nothing here; leaving them takes a call to StartWorking or
    /// ReturnBackCityBase.
    /// </summary>
    public override bool Thinking()
    {
        switch(step)
        {
            case StepID.Appar:
                owner.MovePos(targetHouse.ModelObject.transform.position, true);
                step = StepID.MoveToTargetBuilding;

                break;

            case StepID.MoveToTargetBuilding:
                // The move is re-issued only while idle, so an interrupted or finished walk
                // restarts without resetting a walk in progress every tick.
                if (owner.StateContext.CurrentState.GetID() == (int)Character.StateID.Idle)
                {
                    owner.MovePos(targetHouse.ModelObject.transform.position, true);
                }

                // 建物に八割近づいたら、屋根にワープする
                float width = (targetHouse.GridX + 1) * 2 * 0.5f;
                float height = (targetHouse.GridZ + 1) * 2 * 0.5f;

                Vector3 toTarget = targetHouse.ModelObject.transform.position - owner.myTransform.position;
                toTarget.y = 0f;    // 高さは赤道に。

                if (toTarget.sqrMagnitude < (width * height))
                {
                    MoveToBuildingTop();
                    step = StepID.MoveToTargetTop;
                }
                break;

            case StepID.MoveToTargetTop:

                break;

            case StepID.Working:
                break;

            case StepID.ReturnToAjito:
                if (owner.StateContext.CurrentState.GetID() == (int)Character.StateID.Idle)
                {
                    owner.MovePos(Singleton<TownManager>.I.CityBases.GetFrontPosition(), true);
                }

                Vector3 diff = Singleton<TownManager>.I.CityBases.GetFrontPosition() - owner.myTransform.position;
                diff.y = 0f;
                // Within 1 unit of the base front, the carpenter heads for the base model position
                // with the flag false, then ReturnToCenter waits for IsMoveEnd.
                if (diff.sqrMagnitude < 1.0f)
                {
                    owner.MovePos(Singleton<TownManager>.I.CityBases.ModelObject.transform.position, false);
                    step = StepID.ReturnToCenter;
                }
                break;

            case StepID.ReturnToCenter:
                if (owner.IsMoveEnd)
                {
                    // Once hidden, the step becomes Idle, which Thinking ignores until
                    // StartBuilding sets Appar again.
                    owner.gameObject.SetActive(false);
                    step = StepID.Idle;
                }
                break;
        }

        return true;
    }

    private void MoveToBuildingTop()
    {
        // The character controller stays off on the roof; StartBuilding and ReturnBackCityBase
        // switch it back on.
        owner.characterController.enabled = false;

        // ジャンプして、屋根の上に上がる
        ((Monster_0008)owner).JumpBuilding();
    }

    public void StartWorking()
    {
        owner.characterController.enabled = false;

        Vector3 pos = targetHouse.ModelObject.transform.position;
        // The roof height is the BoxCollider's size.y, with x and z kept at the building origin.
        pos.y = targetHouse.ModelObject.GetComponent<BoxCollider>().size.y;
        owner.myTransform.position = pos;

        Monster_0008 monster = ((Monster_0008)owner);
        monster.Working();

        step = StepID.Working;

    }
    public void StartBuilding(Building building)
    {

        owner.characterController.enabled = true;
        targetHouse = building;

        // The walk toward the base front issued here is replaced on the next Thinking tick, where
        // Appar retargets the building.
        step = StepID.Appar;

        owner.MovePos(Singleton<TownManager>.I.CityBases.GetFrontPosition(), true);

    }

    public void ReturnBackCityBase()
    {
        owner.characterController.enabled = true;
        // Only a carpenter on the roof is dropped to y = 0 before walking back; one still on the
        // ground keeps its height.
        if (step == StepID.MoveToTargetTop || step == StepID.Working)
        {
            Vector3 pos = owner.myTransform.position;
            pos.y = 0f;
            owner.myTransform.position = pos;
        }

        owner.MovePos(Singleton<TownManager>.I.CityBases.GetFrontPosition(), true);
        step = StepID.ReturnToAjito;
    }
}
