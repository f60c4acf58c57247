using System;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts: a look rotation that takes any direction, layers
/// for a whole hierarchy, resetting a scrolled panel, swapping a resource or the labels' texts
/// through a hierarchy and turning a mathematical angle into a Unity one.
/// </summary>
public static class Util
{
	/// <summary>
	/// Quaternion.LookRotation for any direction: a zero direction gives no rotation, and a
	/// direction straight up or down turns about the world's forward instead of its up.
	/// </summary>
	public static Quaternion LookRotation(Vector3 forward)
	{
		if (forward.sqrMagnitude < 1e-10f)
		{
			return Quaternion.identity;
		}
		if (Vector3.Cross(forward, Vector3.up).sqrMagnitude < 1e-10f * forward.sqrMagnitude)
		{
			return Quaternion.LookRotation(forward, Vector3.forward);
		}
		return Quaternion.LookRotation(forward);
	}

	/// <summary>
	/// Puts root and everything under it on the named layer.
	/// </summary>
	public static void SetLayerInChildren(Transform root, string layerName)
	{
		root.gameObject.layer = LayerMask.NameToLayer(layerName);
		foreach (Transform child in root)
		{
			SetLayerInChildren(child, layerName);
		}
	}

	/// <summary>
	/// Scrolls a clipped panel back: the panel moves to position and its clip follows, so the
	/// content shows as it was laid out.
	/// </summary>
	public static void ClearPanelScroll(UIPanel panel, Vector3 position)
	{
		panel.transform.localPosition = position;
		panel.clipOffset = new Vector2(-position.x, -position.y);
	}

	/// <summary>
	/// Puts resource in place of every resource of the given type under go (textures of the
	/// UITextures).
	/// </summary>
	public static void ChangeResourcesAllChildren(GameObject go, Type type, UnityEngine.Object resource)
	{
		if (typeof(Texture).IsAssignableFrom(type))
		{
			foreach (UITexture texture in go.GetComponentsInChildren<UITexture>(true))
			{
				texture.mainTexture = resource as Texture;
			}
		}
	}

	/// <summary>
	/// Puts the table's text in every label under go that the table has a text for (by the
	/// label's name); the others keep theirs. A null table changes nothing.
	/// </summary>
	public static void ChangeTextAllChildren(GameObject go, string_table.StringTable table)
	{
		if (table == null)
		{
			return;
		}
		foreach (UILabel label in go.GetComponentsInChildren<UILabel>(true))
		{
			string text;
			if (table.TryGetText(label.name, out text))
			{
				label.text = text;
			}
		}
	}

	/// <summary>
	/// A mathematical angle (degrees, counter-clockwise from +x) as a Unity y rotation (degrees,
	/// clockwise from +z).
	/// </summary>
	public static float ToUnityRotation(float angle)
	{
		return 90f - angle;
	}
}
