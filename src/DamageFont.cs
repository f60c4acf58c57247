/*
 * The number of a hit drawn over the battle (DamageData.DrawDamageText): set up at the hit, it
 * pops at a size that shows how well the hit worked, drifts up and away from the attacker's side,
 * fades and is destroyed. Its colour tells who takes the damage (ColorType); an element's extra
 * damage is drawn with a plus.
 */
using UnityEngine;

public class DamageFont : MonoBehaviour
{
	/// <summary>
	/// Sent in coop as its number, so members are only added at the end.
	/// </summary>
	public enum ColorType
	{
		ToEnemy,
		ToPlayer,
		Poison,
		Burning,
		Bee_Infest,
	}

	private const float DisplayTime = 1.0f;
	private const float FadeTime = 0.3f;
	private const float RiseHeight = 48f;
	private const float SlideWidth = 24f;

	[SerializeField]
	private UILabel label;

	/// <summary>Width of the screen the number has to stay on.</summary>
	[HideInInspector]
	public float panelWidth;

	private Vector3 basePosition;
	private float direction = 1f;
	private float timer;
	private Color baseColor = Color.white;

	public void Setup(bool isPlus, int value, Vector3 startPosition, Vector3 attackerPosition, Vector3 offset2D, DamageData.Efficacy efficacy, ColorType colorType)
	{
		label.text = (isPlus ? "+" : string.Empty) + value.ToString();
		SetColor(GetColor(colorType));

		float scale = 1f;
		switch (efficacy)
		{
		case DamageData.Efficacy.Excellent:	scale = 1.4f;	break;
		case DamageData.Efficacy.Great:		scale = 1.2f;	break;
		case DamageData.Efficacy.Bad:		scale = 0.8f;	break;
		}
		label.transform.localScale = Vector3.one * scale;

		// 攻撃者と反対側へ流れる
		if (Singleton<CameraManager>.IsValid())
		{
			Vector3 attacker2D = Singleton<CameraManager>.I.Get2DPosition(attackerPosition);
			direction = (startPosition.x >= attacker2D.x) ? 1f : -1f;
		}
		basePosition = transform.localPosition;
		timer = 0f;
	}

	public float GetWidth()
	{
		if (label == null)
		{
			return 0f;
		}
		return label.width * label.transform.localScale.x;
	}

	public void SetColor(Color color)
	{
		baseColor = color;
		label.color = color;
	}

	private static Color GetColor(ColorType colorType)
	{
		switch (colorType)
		{
		case ColorType.ToPlayer:	return new Color(1f, 0.3f, 0.3f, 1f);
		case ColorType.Poison:		return new Color(0.75f, 0.3f, 1f, 1f);
		case ColorType.Burning:		return new Color(1f, 0.55f, 0.2f, 1f);
		case ColorType.Bee_Infest:	return new Color(1f, 0.9f, 0.2f, 1f);
		default:					return Color.white;
		}
	}

	private void Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		float t = Mathf.Clamp01(timer / DisplayTime);
		float rise = Mathf.Sin(t * Mathf.PI * 0.5f);
		transform.localPosition = basePosition + new Vector3(direction * SlideWidth * t, RiseHeight * rise, 0f);

		float alpha = Mathf.Clamp01((DisplayTime - timer) / FadeTime);
		label.color = new Color(baseColor.r, baseColor.g, baseColor.b, baseColor.a * alpha);

		if (timer >= DisplayTime)
		{
			Destroy(gameObject);
		}
	}
}
