using UnityEngine;

/// <summary>
/// Names a player character's animation clips and plays them on its Animation.
/// A clip is "anm_" + an 8-digit id 0MWWNNNN (GetId): M the card's motion type, WW the weapon's
/// animation type (its Refer.WeaponType; 0 for a clip every weapon shares) and NNNN the motion
/// number. Actions are numbered alike: act_000W0001 is the win of weapon W (its clip anm_000W0001,
/// its camera anm_000W0001_cam), act_0M0000NN an emotion (30 + Refer.EmotionType), anm_02000007
/// the arms-crossed wait of motion type 2. The type numbers below are such motion numbers
/// (3, which UI_CharaEvoluActing passes, is the evolution cut).
/// The CrossFade*/PlayIdleForInn forms that take the current animation name write the clip they
/// play into it, so that IsPlaying can ask about the same clip later.
/// </summary>
public static class Motion
{
	public enum Type
	{
		Idle = 0,
		Walk = 2,
		Run = 5
	}

	public enum AnimType
	{
		ABSORB = 20,
		ABILITY = 21,
		ANI_GET = 22
	}

	public static class DefineFile
	{
		public enum MotionType
		{
			NONE
		}

		public enum WeaponAnimType
		{
			NONE
		}
	}

	private const int Win = 1;
	private const int Rolling = 4;
	private const int Charge = 6;
	private const int Wait = 7;
	private const int ChargeWalk = 8;
	private const int StepIn = 11;
	private const int SkillWaiting = 12;
	private const int StandUp = 13;
	private const int Damage = 14;
	private const int DamageBlast = 15;
	private const int Faint = 16;
	private const int EmergencyDetour = 17;
	private const int Die = 18;

	/// <summary>
	/// The id of motion number id for the motion type and the weapon's animation type:
	/// GetId(30, 2, 0) is 2000030, GetId(1, 0, 3) is 30001.
	/// </summary>
	public static int GetId(int id, int motionType, int weaponAnimType)
	{
		return motionType * 1000000 + weaponAnimType * 10000 + id;
	}

	public static string GetAnimationNameByType(int type, int motionType, int weaponAnimType)
	{
		return "anm_" + GetId(type, motionType, weaponAnimType).ToString("00000000");
	}

	/// <summary>
	/// The clip without a weapon (the town).
	/// </summary>
	public static string GetAnimationNameByType(Motion.Type type, int motionType)
	{
		return GetAnimationNameByType((int)type, motionType, (int)DefineFile.WeaponAnimType.NONE);
	}

	public static void CrossFade(Animation animation, string animationName)
	{
		animation.CrossFade(animationName);
	}

	public static bool IsPlaying(Animation animation, string animationName)
	{
		return animation.IsPlaying(animationName);
	}

	public static bool IsWalkPlaying(Animation animation, int motionType, Refer.WeaponType weaponType)
	{
		return IsPlaying(animation, GetAnimationNameByType((int)Type.Walk, motionType, (int)weaponType));
	}

	public static bool IsRunPlaying(Animation animation, int motionType, Refer.WeaponType weaponType)
	{
		return IsPlaying(animation, GetAnimationNameByType((int)Type.Run, motionType, (int)weaponType));
	}

	public static void CrossFadeIdle(Animation animation, int motionType, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType((int)Type.Idle, motionType, (int)weaponType), ref currentAnimationName);
	}

	public static void CrossFadeWalk(Animation animation, int motionType, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType((int)Type.Walk, motionType, (int)weaponType), ref currentAnimationName);
	}

	public static void CrossFadeRun(Animation animation, int motionType, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType((int)Type.Run, motionType, (int)weaponType), ref currentAnimationName);
	}

	/// <summary>
	/// The front place (0) stands in the character's idle with its weapon; the others wait with
	/// arms crossed.
	/// </summary>
	public static void CrossFadeIdleForInn(int placementIndex, Animation animation, int motionType, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetIdleForInnName(placementIndex, motionType, weaponType), ref currentAnimationName);
	}

	/// <summary>
	/// As CrossFadeIdleForInn, but starts the clip at once.
	/// </summary>
	public static void PlayIdleForInn(int placementIndex, Animation animation, int motionType, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		currentAnimationName = GetIdleForInnName(placementIndex, motionType, weaponType);
		animation.Play(currentAnimationName);
	}

	public static void CrossFadeWin(Animation animation, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(Win, (int)DefineFile.MotionType.NONE, (int)weaponType), ref currentAnimationName);
	}

	public static void CrossFadeCharge(Animation animation, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(Charge, (int)DefineFile.MotionType.NONE, (int)weaponType), ref currentAnimationName);
	}

	public static void CrossFadeChargeWalk(Animation animation, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(ChargeWalk, (int)DefineFile.MotionType.NONE, (int)weaponType), ref currentAnimationName);
	}

	public static void CrossFadeStepIn(Animation animation, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(StepIn, (int)DefineFile.MotionType.NONE, (int)weaponType), ref currentAnimationName);
	}

	public static void CrossFadeSkillWaiting(Animation animation, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(SkillWaiting, (int)DefineFile.MotionType.NONE, (int)weaponType), ref currentAnimationName);
	}

	public static void CrossFadeStandUp(Animation animation, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(StandUp, (int)DefineFile.MotionType.NONE, (int)weaponType), ref currentAnimationName);
	}

	public static void CrossFadeDamageBlast(Animation animation, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(DamageBlast, (int)DefineFile.MotionType.NONE, (int)weaponType), ref currentAnimationName);
	}

	public static void CrossFadeRolling(Animation animation, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(Rolling, (int)DefineFile.MotionType.NONE, (int)DefineFile.WeaponAnimType.NONE), ref currentAnimationName);
	}

	public static void CrossFadeDamage(Animation animation, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(Damage, (int)DefineFile.MotionType.NONE, (int)DefineFile.WeaponAnimType.NONE), ref currentAnimationName);
	}

	public static void CrossFadeFaint(Animation animation, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(Faint, (int)DefineFile.MotionType.NONE, (int)DefineFile.WeaponAnimType.NONE), ref currentAnimationName);
	}

	public static void CrossFadeEmergencyDetour(Animation animation, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(EmergencyDetour, (int)DefineFile.MotionType.NONE, (int)DefineFile.WeaponAnimType.NONE), ref currentAnimationName);
	}

	public static void CrossFadeDie(Animation animation, ref string currentAnimationName)
	{
		CrossFade(animation, GetAnimationNameByType(Die, (int)DefineFile.MotionType.NONE, (int)DefineFile.WeaponAnimType.NONE), ref currentAnimationName);
	}

	private static string GetIdleForInnName(int placementIndex, int motionType, Refer.WeaponType weaponType)
	{
		if (placementIndex == 0)
		{
			return GetAnimationNameByType((int)Type.Idle, motionType, (int)weaponType);
		}
		return GetAnimationNameByType(Wait, motionType, (int)DefineFile.WeaponAnimType.NONE);
	}

	private static void CrossFade(Animation animation, string animationName, ref string currentAnimationName)
	{
		currentAnimationName = animationName;
		CrossFade(animation, currentAnimationName);
	}
}
