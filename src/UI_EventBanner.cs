/*
 * Shows a texture on a cloth banner and, while enabled, blows it with a changing external
 * acceleration from a coroutine. SetEnable starts or stops WindCoroutine. The coroutine first
 * applies a short steady push, turns the cloth renderer on with a one-frame object toggle, then
 * loops each physics step until m_bActivate is cleared. Tapping the banner raises OnClick with
 * this instance.
 */
using UnityEngine;
using System.Collections;

public class UI_EventBanner : MonoBehaviour {

	[SerializeField]
	private ClothRenderer m_ClothRendererBannetImg;
	
	[SerializeField]
	private InteractiveCloth m_InteractiveClothBanner;

	[SerializeField]
	private UITexture				m_TextureTest;

	public System.Action<UI_EventBanner> OnClick;

	private bool m_bActivate = false;
	
	[SerializeField]
	private float m_TimeScale = 80.0f;
	
	[SerializeField]
	private float m_YRange = 0.1f;
	
	[SerializeField]
	private float m_ZRange = 0.05f;

	/// <summary>
	/// The same texture goes to the cloth material and to m_TextureTest.
	/// </summary>
	public void Open(Texture2D tex)
	{
		m_ClothRendererBannetImg.material.mainTexture	= tex;

		m_TextureTest.mainTexture = tex;
	}
	
	public void	SetAnchor()
	{
		int screenWidth		= Singleton<UIManager>.I.ScreenWidth;
		int screenHeight	= Singleton<UIManager>.I.ScreenHeight;
		
		// For a 1280 by 720 screen this places the banner at (640, 216).
		float basePosX		= (float)screenWidth  * 0.5f;		
		float basePosY		= (float)screenHeight * 0.3f;
		
		gameObject.transform.localPosition	= new Vector3( basePosX, basePosY, 0.0f );
	}
	
	public void SetEnable(bool bEnable)
	{
		m_bActivate	= bEnable;
		
		if(	m_bActivate	)
		{
			if(m_ClothRendererBannetImg)
			{
				m_ClothRendererBannetImg.enabled	= false;
			}
			// Started by name so that the string form of StopCoroutine can stop it.
			StartCoroutine("WindCoroutine");
		}
		else
		{
			if(m_ClothRendererBannetImg)
			{
				m_ClothRendererBannetImg.enabled	= false;
			}
			
			StopCoroutine("WindCoroutine");
		}

	}
	
	IEnumerator WindCoroutine()
	{
		if(m_InteractiveClothBanner)
		{
			m_InteractiveClothBanner.externalAcceleration = Vector3.zero;
		}
		
		yield return new WaitForSeconds(0.2f);

		if(m_InteractiveClothBanner)
		{
			// A steady push of -4 on x is held for 1.2 seconds before the renderer is turned on.
			m_InteractiveClothBanner.externalAcceleration	= new Vector3( -4.0f, 0.0f, 0.0f );
		}
		
		yield return new WaitForSeconds(1.2f);
		
		if(m_ClothRendererBannetImg)
		{
			m_ClothRendererBannetImg.enabled	= true;
			m_ClothRendererBannetImg.gameObject.SetActive(false);
		}
		
		yield return new WaitForEndOfFrame();
		
		if(m_ClothRendererBannetImg)
		{
			m_ClothRendererBannetImg.gameObject.SetActive(true);
		}
		
		yield return new WaitForSeconds(0.5f);
				
		while( m_bActivate )
		{
			if(m_InteractiveClothBanner)
			{
				// Time.time is folded into 0 to 360 degrees and turned into radians; with
				// m_TimeScale at 80 this cycles fast, and randX stays between -4.4 and -2.4 while
				// y and z swing within their ranges.
				float rad	= Mathf.Deg2Rad * Mathf.PingPong( Time.time, 360.0f );

				float randX	= -4.0f + ( Mathf.Cos( rad * m_TimeScale) + 0.6f );
			    float randY = m_YRange * Mathf.Sin( rad * m_TimeScale);
				float randZ = m_ZRange * Mathf.Sin( rad * m_TimeScale);
				
				m_InteractiveClothBanner.externalAcceleration	= new Vector3( randX, randY, randZ );
				
				yield return new WaitForFixedUpdate();
			}
			else
			{
				yield break;
			}
		}
	}

	private void	OnButton(GameObject buttonObj)
	{
		if( OnClick != null )	{ OnClick( this ); }
	}
}
