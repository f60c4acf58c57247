/*
 * Player action state. On entry it plays a skill voice for action skills; for other skills there
 * is a 10% chance of a battle or victory voice. It clears IsFirstAttack unless the equipped weapon
 * is a bow or rod.
 */
using UnityEngine;
using System;

public class PlayerStateAction : CharacterStateAction
{
    private Player player;

    public PlayerStateAction(Player p) : base(p)
    {
    }

    public override void Setup(int skillId)
    {
        base.Setup(skillId);
    }

    public override void OnEnter(IState prev_state)
    {
        base.OnEnter(prev_state);

        // Cast after base.OnEnter so it uses the owner prepared by the base.
        player = (Player)owner;

        if (ActionSkillTable.Datas[skillId].IsActionSkill())
        {
            owner.PlayVoice(SoundManager.VoiceType.Skill);
        }
        else
        {
            if (UnityEngine.Random.Range(0, 100) < 10)
            {
                // 10% to speak, then a 50/50 split, gives 5% each for battle and victory.
                owner.PlayVoice(UnityEngine.Random.Range(0, 100) < 50 ? SoundManager.VoiceType.Battle : SoundManager.VoiceType.Victory);
            }
            else
            {
                // なにも喋らない
            }
        }

        // Bow and rod keep IsFirstAttack; every other weapon clears it.
        switch (player.EquipWeapon.type)
        {
            case Refer.WeaponType.Bow:
            case Refer.WeaponType.Rod:
                {
                    // 何もしない
                }
                break;

            default:
                {
                    player.IsFirstAttack = false;
                }
                break;
        }
    }
}
