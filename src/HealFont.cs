/*
 * The amount of a heal drawn over the battle. A character keeps one and sets it up again on each
 * heal with the sum still shown, so value holds what is on screen until the number has risen and
 * faded; then it goes back to 0 and the font hides until the next heal.
 */
using UnityEngine;

public class HealFont : MonoBehaviour
{
	private const float DisplayTime = 1.0f;
	private const float FadeTime = 0.3f;
	private const float RiseHeight = 32f;
	private static readonly Color HealColor = new Color(0.4f, 1f, 0.4f, 1f);

	[SerializeField]
	private UILabel label;

	/// <summary>The amount on screen; 0 while nothing is shown.</summary>
	[HideInInspector]
	public int value;

	private Vector3 basePosition;
	private float timer;

	public void Setup(int value, Vector3 position)
	{
		this.value = value;
		gameObject.SetActive(true);
		transform.position = position;
		basePosition = transform.localPosition;
		label.text = "+" + value.ToString();
		label.color = HealColor;
		timer = 0f;
	}

	private void Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		float t = Mathf.Clamp01(timer / DisplayTime);
		transform.localPosition = basePosition + new Vector3(0f, RiseHeight * Mathf.Sin(t * Mathf.PI * 0.5f), 0f);
		float alpha = Mathf.Clamp01((DisplayTime - timer) / FadeTime);
		label.color = new Color(HealColor.r, HealColor.g, HealColor.b, alpha);

		if (timer >= DisplayTime)
		{
			value = 0;
			gameObject.SetActive(false);
		}
	}
}
