/*
 * Moves a region carpenter from the city base to a set TargetPosition to work, then back into the
 * base, where it is hidden. Start places it on the base and walks it to the base front. Thinking
 * advances the step once it is within 0.5 units (squared distance under 0.25) of each waypoint.
 * ReturnBackCityBase starts the way back. TargetPosition must be set before the front is reached,
 * and the owner is cast to Monster_0008 for working.
 */
using UnityEngine;

public class TownRegionCarpenterController : ControllerBase
{
    public enum StepID
    {
        Appar,
        MoveToPosition,
        Working,
        ReturnToAjito,
        ReturnToCenter,
        Idle,
    }

    public StepID Step { get; set; }

    /// <summary>
    /// 移動先の座標
    /// </summary>
    public Vector3 TargetPosition { get; set; }


    protected override void Start()
    {
        Step = StepID.Appar;
        owner.myTransform.position = Singleton<TownManager>.I.CityBases.ModelObject.transform.position;
        owner.MovePos(Singleton<TownManager>.I.CityBases.GetFrontPosition(), false);
    }

    public override bool Thinking()
    {
        switch (Step)
        {
            case StepID.Appar:
                // Unlike the other town carpenter, height is not zeroed here, so a vertical gap
                // also counts toward the distance.
                Vector3 diff = Singleton<TownManager>.I.CityBases.GetFrontPosition() - owner.myTransform.position;
                if (diff.sqrMagnitude < 0.25f)
                {
                    owner.MovePos(TargetPosition, true);
                    Step = StepID.MoveToPosition;
                }
                break;

            case StepID.MoveToPosition:
                diff = TargetPosition - owner.myTransform.position;
                if (diff.sqrMagnitude < 0.25f)
                {
                    Monster_0008 monster = ((Monster_0008)owner);
                    monster.Working();
                    Step = StepID.Working;
                    // After working starts, the position snaps exactly onto TargetPosition,
                    // removing the remaining gap under 0.5 units.
                    owner.myTransform.position = TargetPosition;
                }
                break;

            case StepID.Working:
                break;

            case StepID.ReturnToAjito:
                diff = Singleton<TownManager>.I.CityBases.GetFrontPosition() - owner.myTransform.position;
                if (diff.sqrMagnitude < 0.25f)
                {
                    owner.MovePos(Singleton<TownManager>.I.CityBases.ModelObject.transform.position, false);
                    Step = StepID.ReturnToCenter;
                }
                break;

            case StepID.ReturnToCenter:
                if (owner.IsMoveEnd)
                {
                    // The Idle step is ignored by Thinking, so the hidden carpenter stays
                    // inactive.
                    owner.gameObject.SetActive(false);
                    Step = StepID.Idle;
                }
                break;
        }

        return true;
    }

    public void ReturnBackCityBase()
    {
        owner.characterController.enabled = true;

        owner.MovePos(Singleton<TownManager>.I.CityBases.GetFrontPosition(), true);
        Step = StepID.ReturnToAjito;
    }
}
