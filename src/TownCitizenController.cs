/*
 * Makes town citizens wander. After an idle period of 5 to 15 seconds, it builds a straight run of
 * grid cells in a random compass direction from the current TargetRoad index and sends the owner
 * along it. A walk ends within 0.5 units of the target or after 30 seconds. Road cells are used
 * when the road list has more entries than TargetRoad, otherwise region cells, and TargetRoad
 * carries the walker's cell from one walk to the next. SetStopThinking suspends all of this
 * through IsDisableThinkingState.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownCitizenController : ControllerBase
{
    private enum MoveType
    {
        North,
        East,
        South,
        West,
        Max,
    }

    private const float minIdleTime = 5.0f;
    private const float maxIdleTime = 15.0f;
    private const float maxMovingMove = 30.0f;
    private const int minMovePanel = 5;
    private const int maxMovePanel = 20;

    public StageObject move_target;

    /// <summary>
    /// idlingMaxTime starts at 0, so the first idle tick with a positive delta already starts a
    /// walk.
    /// </summary>
    private float idlingTimer = 0f;         // とりあえず0で
    private float idlingMaxTime;
    private float moveingTime = 0f;

    /// <summary>
    /// For each step, a sideways shift of -1, then 0, then +1 cells is tried, and the first valid
    /// cell is taken.
    /// </summary>
    private readonly int[] movePosOffset = new int[] { -1, 0, 1 };

    public int TargetRoad { get; set; }
    public TownMasterModel.RegionPos TargetRoadPos { get; private set; }

    private bool stopThinking = false;
    
    protected override void Start()
    {
        owner.Idle();
    }

    public void SetStopThinking(bool bStop)
    {
        moveingTime = 0f;
        stopThinking = bStop;
    }

    public bool IsStopThinking()
    {
        return stopThinking;
    }

    protected override bool IsDisableThinkingState()
    {
        if (IsStopThinking() == true)
        {
            return true;
        }

        return base.IsDisableThinkingState();
    }


    public override bool Thinking()
    {
        // When base.Thinking() reports true, the wandering logic is skipped for this tick.
        if (base.Thinking())
        {
            return true;
        }

        Character.StateID state = (Character.StateID)owner.StateContext.CurrentState.GetID();

        if (state== Character.StateID.Idle)
        {
            idlingTimer += Singleton<TimeManager>.I.DeltaTime3D;
            if (idlingTimer > idlingMaxTime)
            {
                // The next idle length is drawn now, so it applies after this walk.
                idlingMaxTime = Random.Range(minIdleTime, maxIdleTime);

                // 次に進むルートをランダムで決める

                // 基本的に敷居部分を歩かせるが
                // 敷地が何もない時は通りを歩く
                List<TownMasterModel.RegionPos> regionPosList;
                if (Singleton<TownManager>.I.RoadPosList.Count > TargetRoad)
                {
                    regionPosList = Singleton<TownManager>.I.RoadPosList;
                }
                else
                {
                    regionPosList = Singleton<TownManager>.I.RegionPosList;
                }

                TownMasterModel.RegionPos targetPos = regionPosList[TargetRoad];
                // Integer Random.Range excludes the max, giving 5 to 19 cells and directions North
                // to West; Max is never drawn.
                int movePanel = Random.Range(minMovePanel, maxMovePanel);
                MoveType type = (MoveType)Random.Range((int)MoveType.North, (int)MoveType.Max);
                List<Vector3> paths = GetNextMovePath(regionPosList, targetPos, type, movePanel);
                // An empty path leaves the owner idle, and the timer still resets, so the next try
                // waits a full idle period.
                if (0 < paths.Count)
                {
                    owner.MoveToTargetPaths(paths);
                }

                idlingTimer = 0f;
            }
        }

        if (state == Character.StateID.MoveToTarget)
        {
            moveingTime += Singleton<TimeManager>.I.DeltaTime3D;

            // 0.25 is a squared distance, i.e. 0.5 units.
            if(GetTargetDistanceSqr() < 0.25 || maxMovingMove < moveingTime)
            {
                moveingTime = 0f;
                owner.Idle();
            }
        }
        return true;
    }

    private List<Vector3> GetNextMovePath(List<TownMasterModel.RegionPos> regionPosList, TownMasterModel.RegionPos targetPos, MoveType type, int movePanel)
    {
        List<Vector3> results = new List<Vector3>();

        // Each step i is measured from the original targetPos, not from the previously chosen
        // cell, so sideways shifts do not add up; e.g. North from (10,10), step 2 tries (9,8),
        // (10,8), (11,8).
        for (int i = 0; i < movePanel; i++)
        {
            int index = -1;

            // u字路回避
            for (int j = 0; j < movePosOffset.Length; j++)
            {
                TownMasterModel.RegionPos pos = GetNextPos(type, targetPos, i, movePosOffset[j]);
                int found = regionPosList.FindIndex((TownMasterModel.RegionPos o) => { return (o.posX == pos.posX && o.posZ == pos.posZ); });
                if(found != -1 && Singleton<TownManager>.I.IsValidMoveRoad(pos.posX, pos.posZ))
                {
                    index = found;
                    break;
                }
            }

            if (index == -1)
            {
                // The first step with no valid cell ends the path, and the cells found so far are
                // kept.
                break;      // 進めないので中断
            }

            // TargetRoad becomes the index of the last accepted cell in whichever list was used,
            // and the next walk starts from it.
            TargetRoad = index;
            TargetRoadPos = regionPosList[TargetRoad];

            Vector3 pos2 = GetPosFromIndex(TargetRoadPos);

            results.Add(pos2);
        }

        return results;
    }

    private Vector3 GetPosFromIndex(TownMasterModel.RegionPos targetPos)
    {
        // The field position of the cell is shifted by 1 on x and z.
        return Building.GetFieldPosition(targetPos.posX, targetPos.posZ) + new Vector3(1f, 0f, 1f);
    }

     private TownMasterModel.RegionPos GetNextPos(MoveType type, TownMasterModel.RegionPos targetPos, int index, int offset)
    {
        TownMasterModel.RegionPos nextPos = new TownMasterModel.RegionPos();

        // North lowers Z and South raises it; East raises X and West lowers it; the offset is
        // applied on the other axis.
        switch (type)
        {
            case MoveType.North:
                nextPos.posX = targetPos.posX + offset;
                nextPos.posZ = targetPos.posZ - index;
                break;

            case MoveType.East:
                nextPos.posX = targetPos.posX + index;
                nextPos.posZ = targetPos.posZ + offset;
                break;

            case MoveType.South:
                nextPos.posX = targetPos.posX + offset;
                nextPos.posZ = targetPos.posZ + index;
                break;

            case MoveType.West:
                nextPos.posX = targetPos.posX - index;
                nextPos.posZ = targetPos.posZ + offset;
                break;
        }

        return nextPos;
    }
}
