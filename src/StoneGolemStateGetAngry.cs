/// <summary>
/// Stone golem action state (id 21). Setup stores a time and prepares a fixed skill path in Normal
/// acting mode. When the action completes, the state calls BaseAngry on the golem with that time.
/// </summary>
public class StoneGolemStateGetAngry : CharacterStateAction
{
    private Monster_2001 golem;
    private float angryTime;

    public float AngryTime { get { return angryTime; } }

    public StoneGolemStateGetAngry(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 21;
    }

    public void Setup(float angryTime)
    {
        this.angryTime = angryTime;

        SetupSkillPath("act_12001011", Character.ActingActionMode.Normal);
    }

    public override void OnEnter(IState prev_state)
    {
        base.OnEnter(prev_state);

        golem = (Monster_2001)owner;

        // The delegate reads angryTime when it runs, not when it is assigned.
        onCompleteAction = delegate ()
        {
            golem.BaseAngry(angryTime);
        };
    }
}
