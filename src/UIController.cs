/*
 * Base class for UI screens: the default Open reports success through its callback at once, and
 * Close does nothing. UIBadge shows a numeric count bubble.
 */
using UnityEngine;
using System;

public class UIController : MonoBehaviour
{
	// Public Methods
	public virtual void Open(Action<bool> onComplete)
	{
		// A null callback is allowed and is simply skipped.
		if (null != onComplete)
			onComplete(true);
	}

	public virtual void Close()
	{
	}

	// Class Declaration
	[Serializable]
	public class UIBadge
	{
		// Serialize Senction
		[SerializeField]
		UISprite m_SpriteBg = null;
		[SerializeField]
		UILabel m_LabelNum = null;


		// Public MethodsData
		public void SetNum(int num)
		{
			// Counts below 1 hide the bubble and set "0"; counts over 99 show "99+"; a count of 5
			// shows "5".
			if (num < 1)
			{
				m_LabelNum.text = string.Format("{0}", 0);
				m_SpriteBg.gameObject.SetActive(false);
			}
			else if (num > 99)
			{
				m_SpriteBg.gameObject.SetActive(true);
				m_LabelNum.text = string.Format("{0}", "99+");
			}
			else
			{
				m_SpriteBg.gameObject.SetActive(true);
				m_LabelNum.text = string.Format("{0}", num);
			}
		}
	}
}
