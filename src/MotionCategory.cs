/// <summary>
/// A kind of motion whose clip name a character's 3D data looks up.
/// </summary>
public enum MotionCategory
{
	IDLE,
}
