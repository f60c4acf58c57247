// Stand-in for the weapon-trail effect script (WeaponTrail): nothing is drawn. It keeps the
// trail's sample points (its position at each sample time) and drops those older than `time`.
using System.Collections.Generic;
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
	// How long a point stays in the trail, in seconds; 0 keeps no trail.
	public float time = 0.2f;

	readonly List<KeyValuePair<float, Vector3>> mPoints = new List<KeyValuePair<float, Vector3>>();

	// Adds a sample of the trail's position taken at time `itterateTime`.
	public void Itterate(float itterateTime)
	{
		mPoints.Add(new KeyValuePair<float, Vector3>(itterateTime, transform.position));
	}

	// Drops the samples older than `time` at `currentTime`.
	public void UpdateTrail(float currentTime, float deltaTime)
	{
		mPoints.RemoveAll(p => currentTime - p.Key > time);
	}

	public void ClearTrail() { mPoints.Clear(); }
}
