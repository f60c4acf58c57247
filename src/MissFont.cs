/*
 * "MISS" drawn over the head of the character an attack missed (parent): it rises, fades and is
 * destroyed.
 */
using UnityEngine;

public class MissFont : MonoBehaviour
{
	private const float DisplayTime = 0.8f;
	private const float FadeTime = 0.3f;
	private const float RiseHeight = 32f;

	[SerializeField]
	private UILabel label;

	/// <summary>The character that was missed.</summary>
	[HideInInspector]
	public Character parent;

	private Vector3 basePosition;
	private float timer;

	private void Start()
	{
		if (parent == null)
		{
			Destroy(gameObject);
			return;
		}
		label.text = "MISS";
		Vector3 pos = Singleton<CameraManager>.I.Get2DPosition(parent.myTransform.position + Vector3.up * parent.Height);
		pos.z = 0f;
		transform.position = pos;
		transform.localScale = Vector3.one;
		basePosition = transform.localPosition;
		timer = 0f;
	}

	private void Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		float t = Mathf.Clamp01(timer / DisplayTime);
		transform.localPosition = basePosition + new Vector3(0f, RiseHeight * t, 0f);
		Color c = label.color;
		label.color = new Color(c.r, c.g, c.b, Mathf.Clamp01((DisplayTime - timer) / FadeTime));

		if (timer >= DisplayTime)
		{
			Destroy(gameObject);
		}
	}
}
