/*
 * Tween groups of the invitation box's background (UITweener.tweenGroup): UI_InvitationBox picks
 * its open and close tweens by them.
 */
public enum eInvitationBoxTweenGroup
{
	Open,
	Close,
}
