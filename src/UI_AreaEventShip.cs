using UnityEngine;

public class UI_AreaEventShip : MonoBehaviour {

	#region member
	private float			timer;
	private Vector3			localBasePos;
	#endregion

	// Use this for initialization
	void Start () {
		localBasePos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		transform.localPosition = localBasePos + new Vector3 (0, 0, Mathf.Sin (Mathf.Deg2Rad * timer * 180) * 1);
		timer += Singleton<TimeManager>.I.DeltaTime3D;

		if (timer > 360)
		{
			timer -= 360;
		}
	}
}
