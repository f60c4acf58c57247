/*
 * Every change to the number, from a button or from SetRange, goes through the Value setter. The
 * setter clamps the number to the range, writes it to the label and shows or hides the step
 * buttons.
 */
using UnityEngine;

public class UI_NumSelector : MonoBehaviour {
	private int m_Value;

	[SerializeField]
	private UILabel m_Label;

	[SerializeField]
	private GameObject m_ButtonPlus1;

	[SerializeField]
	private GameObject m_ButtonPlus10;

	[SerializeField]
	private GameObject m_ButtonMinus1;

	[SerializeField]
	private GameObject m_ButtonMinus10;

	private int m_ValueMin = 0;
	private int m_ValueMax = 9999999;

	public int Value
	{
		get { return m_Value; }
		set
		{
			// Clamping lets a step overshoot without error: at 9999995 with the default maximum,
			// Plus 10 gives 9999999.
			int newValue = Mathf.Clamp(value, m_ValueMin, m_ValueMax);
			m_Value = newValue;

			m_Label.text = m_Value.ToString();

			// These hold the negation, so true means there is room left: plus buttons show only
			// below the maximum, and minus buttons only above the minimum.
			bool isMax = !IsMax();
			bool isMin = !IsMin();

			m_ButtonPlus1.gameObject.SetActive(isMax);
			m_ButtonPlus10.gameObject.SetActive(isMax);

			m_ButtonMinus1.gameObject.SetActive(isMin);
			m_ButtonMinus10.gameObject.SetActive(isMin);
		}
	}

	/// <summary>
	/// 최대값인지 체크
	/// </summary>
	public bool IsMax()
	{ 
		return (m_Value >= m_ValueMax); 
	}

	/// <summary>
	/// 최소값인지 체크
	/// </summary>
	public bool IsMin()
	{
		return (m_Value <= m_ValueMin);
	}

	/// <summary>
	/// 수 선택 범위 지정
	/// </summary>
	public void SetRange(int min, int max)
	{
		m_ValueMin = min;
		m_ValueMax = max;

		// 현재값이 범위를 벗어났을때에 대한 보정
		Value = m_Value;
	}

	/// <summary>
	/// Picks the step by the pressed object's name; any other name leaves the value unchanged.
	/// </summary>
	private void OnButton(GameObject buttonObj) {
		switch (buttonObj.name) {
		case "Plus 1": 
			Value = m_Value + 1;
			break;
		case "Plus 10":
			Value = m_Value + 10;
			break;
		case "Minus 1":
			Value = m_Value - 1;
			break;
		case "Minus 10":
			Value = m_Value - 10;
			break;
		}
	}
}
