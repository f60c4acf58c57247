/*
 * The on-screen stick of the virtual stick (VirtualStick): a base put down where the finger
 * touches, a knob that follows the finger within the stick's reach, and around it the icons of
 * the two action-skill slots, shown while a charge is done and lit while that skill can be used.
 * Positions are local to the stick's UI root.
 */
using UnityEngine;

public class PowerController : MonoBehaviour
{
	/// <summary>The knob that follows the finger.</summary>
	[SerializeField]
	private Transform stick;

	/// <summary>Skill slot icons; each holds one child per Refer.ActionSkillCategory, by name.</summary>
	[SerializeField]
	private GameObject skillIcon1;
	[SerializeField]
	private GameObject skillIcon2;

	private bool isSkillVisible = false;
	private bool[] isSkillActive = new bool[2];

	public void SetVisible(bool flag)
	{
		gameObject.SetActive(flag);
	}

	/// <summary>
	/// Puts the stick down at the touch (whether it is shown is up to SetVisible).
	/// </summary>
	public void StartController(Vector3 position)
	{
		transform.localPosition = position;
		stick.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Moves the knob toward the finger, no farther than the stick's reach.
	/// </summary>
	public void MoveController(Vector3 position)
	{
		Vector3 v = position - transform.localPosition;
		v.z = 0f;
		if (v.magnitude > VirtualStick.stickMaxRadius)
		{
			v = v.normalized * VirtualStick.stickMaxRadius;
		}
		stick.localPosition = v;
	}

	/// <summary>
	/// Lets go of the stick: the knob returns to the base; with isHide the stick is also hidden
	/// (an attack started from a tap).
	/// </summary>
	public void EndController(bool isHide)
	{
		stick.localPosition = Vector3.zero;
		if (isHide)
		{
			SetVisible(false);
		}
	}

	public void SetSkillVisible(bool flag)
	{
		isSkillVisible = flag;
		skillIcon1.SetActive(flag);
		skillIcon2.SetActive(flag);
	}

	/// <summary>
	/// Whether the skill slot can be used now (its icon lit).
	/// </summary>
	public void SetSkillActive(int slotNo, bool flag)
	{
		isSkillActive[slotNo] = flag;
	}

	/// <summary>
	/// True while the skill icons are shown and one of them can be used.
	/// </summary>
	public bool IsSkillActive()
	{
		return isSkillVisible && (isSkillActive[0] || isSkillActive[1]);
	}

	/// <summary>
	/// Shows the slot's icon for the skill's category.
	/// </summary>
	public void SetSkillCategoryIcon(int slotNo, Refer.ActionSkillCategory category)
	{
		GameObject icon = (slotNo == 0) ? skillIcon1 : skillIcon2;
		for (int i = 0; i < icon.transform.childCount; ++i)
		{
			Transform child = icon.transform.GetChild(i);
			child.gameObject.SetActive(child.name == category.ToString());
		}
	}
}
