/*
 * Sticky status that tints the owner green and idles it. For a UserController owner it counts
 * short taps down from 10. Update destroys the component once the count reaches zero, and
 * OnDestroy detaches the tap handler. Other owners never receive taps here.
 */
using UnityEngine;

// 粘着
public class CharacterStatusStickiness : CharacterStatus
{
    private UserController controller;
    private int remainTouchCount; // タップ残り回数

    public CharacterStatusStickiness()
    {
    }
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 25);

        statusId = 18;
        owner.StatusColor = Color.green;

        remainTouchCount = 10;

        owner.Idle(false);

        // 操作系
        {
            controller = owner.controller as UserController;
            if (controller != null)
            {
                controller.OnShortTapDelegate += OnShortTap;
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        // 指定回数タップしたら解除
        if (remainTouchCount <= 0)
        {
            Destroy(this);
        }
    }

    protected override void OnDestroy()
    {
        if (controller != null)
        {
            // Unsubscribing stops the controller from calling into this destroyed component.
            controller.OnShortTapDelegate -= OnShortTap;
        }

        owner.StatusColor = Color.white;
        base.OnDestroy();
    }

    /// <summary>
    /// タッチした
    /// </summary>
    /// <param name="pos"></param>
    private void OnShortTap(Vector2 pos)
    {
        // Taps made while more than one finger is down do not count toward release.
        if (Input.touchCount > 1)
        {
            return;
        }

        remainTouchCount--;
    }
}
