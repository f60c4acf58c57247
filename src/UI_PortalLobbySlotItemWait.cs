/*
 * Animates a free slot's waiting state with two countdowns: one turns the icon 10 degrees
 * clockwise per interval, the other cycles the message through zero to three trailing dots.
 */
using UnityEngine;

public class UI_PortalLobbySlotItemWait : MonoBehaviour
{
	[SerializeField]
	private UISprite m_WaitIcon;

	[SerializeField]
	private UILabel m_WaitMessage;

	[SerializeField]
	private float m_WaitIconUpdateInterval;

	[SerializeField]
	private float m_StatusTextUpdateInterval;


	private float m_RemainWaitIconUpdateTime;
	private float m_RemainStatusTextUpdateTime;

	private int m_StatusTextDotsNum; // 末尾の"."の個数


	private string m_WaitText;


	private void Start()
	{
		// Seeds both countdowns and loads the message once, so Update only appends dots.
		m_RemainWaitIconUpdateTime		= m_WaitIconUpdateInterval;
		m_RemainStatusTextUpdateTime	= m_StatusTextUpdateInterval;


		m_WaitText = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_WAIT_OTHER );
	}

	private void Update()
	{
		// 待機アイコンの回転
		m_RemainWaitIconUpdateTime -= Time.deltaTime;
		// Fires once per interval; with an interval of 0.1 the icon makes a full turn every 36
		// steps, about 3.6 seconds.
		if( m_RemainWaitIconUpdateTime < 0.0f )
		{
			m_WaitIcon.transform.rotation *= Quaternion.Euler( 0.0f, 0.0f, -10.0f );

			// Reset to the full interval rather than carrying the overshoot, so each step waits at
			// least one interval.
			m_RemainWaitIconUpdateTime = m_WaitIconUpdateInterval;
		}

		// メッセージを "..." のようにする	(.)(..)(...)(.)(..)(...)
		m_RemainStatusTextUpdateTime -= Time.deltaTime;
		if( m_RemainStatusTextUpdateTime < 0.0f )
		{
			string str = string.Empty;

			for( int i = 0; i < m_StatusTextDotsNum; ++i )
			{
				str += ".";
			}

			m_WaitMessage.text = m_WaitText + str;

			// Wraps 0, 1, 2, 3 back to 0, so the first update shows no dots, then one, two and
			// three before starting over.
			m_StatusTextDotsNum = ( m_StatusTextDotsNum + 1 ) % 4;
			m_RemainStatusTextUpdateTime = m_StatusTextUpdateInterval;
		}
	}
}
