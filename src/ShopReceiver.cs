/*
 * Logs purchase events and hands each requested product id to whatever handler is set in
 * m_OnBuyItem, reached as a scene-wide single instance through Singleton.
 */
using UnityEngine;
using System;

public class ShopReceiver : Singleton<ShopReceiver> {

	public Action<string> m_OnBuyItem = null;
	private Action onPaymentsFinished = null;

	public ShopReceiver () {
	
	}

	public void 	ReceiveItemPriceData(string json)
	{
		Debug.Log("[Purchase] ReceiveItemPriceData: " + json);
	}

	/// <summary>
	/// 購入完了コールバック処理設定
	/// </summary>
	public void SetPaymentsFinishCallback(Action callback )
	{
		onPaymentsFinished = callback;
	}

	public void buyItem(string productId){

		Debug.Log("[Purchase] buyItem: " + productId);

		// With no handler attached, a purchase request is only logged.
		if(m_OnBuyItem != null){
			m_OnBuyItem(productId);
		}
	}

	public void paymentsFinished(string itemId)
	{
		// The handler receives null here, and itemId is not passed on.
		if (m_OnBuyItem != null) {
			m_OnBuyItem(null);
		}
	}
}
