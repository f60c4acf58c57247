/*
 * A round blob shadow under one part of a character (Character.SetupShadow): each frame it sits
 * under its Parent's position, on the ground level of the shadow root it hangs from.
 */
using UnityEngine;

public class CircleShadow : MonoBehaviour
{
	/// <summary>Offset above the ground so the shadow is not hidden in it.</summary>
	private const float GroundOffset = 0.01f;

	/// <summary>The part the shadow follows.</summary>
	public Transform Parent { get; set; }

	private void LateUpdate()
	{
		if (Parent == null)
		{
			return;
		}
		Vector3 pos = Parent.position;
		pos.y = (transform.parent != null ? transform.parent.position.y : pos.y) + GroundOffset;
		transform.position = pos;
	}
}
