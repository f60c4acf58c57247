/*
 * Added to a star icon for each limit break reached: turns the icon's colour through the rainbow,
 * one round every two seconds.
 */
using UnityEngine;

public class RainbowStarIcon : MonoBehaviour
{
	private const float CycleTime = 2f;

	private UIWidget m_Widget;
	private float m_Hue;

	void Start()
	{
		m_Widget = GetComponent<UIWidget>();
	}

	void Update()
	{
		if (m_Widget == null)
		{
			return;
		}
		m_Hue = (m_Hue + Time.deltaTime / CycleTime) % 1f;
		m_Widget.color = HueToColor(m_Hue, m_Widget.color.a);
	}

	// 色相 (0..1) を彩度・明度最大の色に
	private static Color HueToColor(float hue, float alpha)
	{
		float h = hue * 6f;
		float x = 1f - Mathf.Abs(h % 2f - 1f);
		switch ((int)h)
		{
			case 0: return new Color(1f, x, 0f, alpha);
			case 1: return new Color(x, 1f, 0f, alpha);
			case 2: return new Color(0f, 1f, x, alpha);
			case 3: return new Color(0f, x, 1f, alpha);
			case 4: return new Color(x, 0f, 1f, alpha);
			default: return new Color(1f, 0f, x, alpha);
		}
	}
}
