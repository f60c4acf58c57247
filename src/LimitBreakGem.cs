/*
 * One of the soul board's four limit-break gems. UI_UnitEnhanceTree marks the first exceedCnt of
 * them valid; a valid gem shows in full colour, the others darkened.
 */
using UnityEngine;

public class LimitBreakGem : MonoBehaviour
{
	private bool m_IsValid;

	public bool isValid
	{
		get { return m_IsValid; }
		set
		{
			m_IsValid = value;
			Color color = value ? Color.white : new Color(0.3f, 0.3f, 0.3f, 1f);
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				r.material.SetColor("_Color", color);
			}
		}
	}
}
