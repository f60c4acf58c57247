/*
 * Scales its object with its distance from m_Camera, so that it keeps the size on screen it had
 * when the camera was first seen, however far the camera moves.
 */
using UnityEngine;

public class CameraDistanceScale : MonoBehaviour
{
	public Camera m_Camera;

	private Vector3 baseScale;
	private float baseDistance = -1f;

	private void LateUpdate()
	{
		if (m_Camera == null)
		{
			return;
		}
		float distance = Vector3.Distance(m_Camera.transform.position, transform.position);
		if (baseDistance <= 0f)
		{
			baseDistance = distance;
			baseScale = transform.localScale;
			return;
		}
		transform.localScale = baseScale * (distance / baseDistance);
	}
}
