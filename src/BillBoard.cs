/*
 * Keeps its object turned the way m_Camera looks, so a flat sprite on a map always faces that
 * camera (UI_AreaLocation hands in the area map's camera).
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
	public Camera m_Camera;

	private void LateUpdate()
	{
		if (m_Camera == null)
		{
			return;
		}
		transform.rotation = m_Camera.transform.rotation;
	}
}
