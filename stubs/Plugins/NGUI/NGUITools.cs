// Stand-in for the NGUI plug-in's NGUITools helpers that src/ calls.
using UnityEngine;

public static class NGUITools
{
	// Volume of NGUI's own UI sounds (none are played here).
	public static float soundVolume { get; set; } = 1f;

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
}
