/*
 * One friend entry: follow flags, profile and status, and the unit shown for the friend, assembled
 * from equipment, card and weapon.
 */
using System;

[Serializable]
public class FriendInfo
{
	public bool following;

	public bool follower;

	public global::UserInfoModel.Param userInfo = new global::UserInfoModel.Param();

	public global::UserStatusModel.Param userStatus = new global::UserStatusModel.Param();

	public global::UnitModel.Param equipment = new global::UnitModel.Param();

	public global::CardModel.Param card = new global::CardModel.Param();

	public global::WeaponModel.Param weapon = new global::WeaponModel.Param();

	public global::UnitModel.Param Unit
	{
		get
		{
			// This getter patches equipment in place. A null card, or one whose UcId is 0, is
			// replaced by the top-level card, and the weapon is handled the same way using UwId.
			// It then returns that same equipment object.
			if (this.equipment.Card == null || this.equipment.Card.UcId <= 0UL)
			{
				this.equipment.Card = this.card;
			}
			if (this.equipment.Weapon == null || this.equipment.Weapon.UwId <= 0UL)
			{
				this.equipment.Weapon = this.weapon;
			}
			return this.equipment;
		}
		set
		{
			this.equipment = value;
		}
	}

	public bool IsFollowMutual
	{
		get
		{
			return this.following && this.follower;
		}
	}
}
