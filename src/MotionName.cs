/// <summary>
/// A monster's common motion ids: the last three digits of its clip name (anm_1SMMMIII, see
/// Monster.GetMotionName).
/// </summary>
public enum MotionName
{
	Stand = 0,
	Run = 1,
	Damage = 2,
	Down_loop = 3,
	Guard = 4,
	Down = 5,
	WalkMale = 6,
}
