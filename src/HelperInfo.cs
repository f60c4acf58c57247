/*
 * Friend record extended with adventureFlag and marked serializable.
 */
using System;

[Serializable]
public class HelperInfo : FriendInfo
{
	public bool adventureFlag;
}
