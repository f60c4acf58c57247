/*
 * Stand-in for the project's native bridge to the phone's system (URLs, the store page, install
 * referrer, install events, purchase and restore, quitting). This device has no store app and no
 * install referrer, and its store's purchases come back unpaid: a purchase request is answered
 * through ShopReceiver.paymentsFinished, which hands the purchase handler no product.
 */
using UnityEngine;

public static class Native
{
	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	/// <summary>
	/// Opens the app's page in the store: there is no store app here.
	/// </summary>
	public static void launchMyselfMarket()
	{
	}

	/// <summary>
	/// Where the app was installed from: unknown here (null).
	/// </summary>
	public static UserFromAttributeData GetInstallReferrer()
	{
		return null;
	}

	/// <summary>
	/// Sends the install referrer to the app's browser: there is none.
	/// </summary>
	public static void CheckReferrerSendToAppBrowser()
	{
	}

	public static void PublishInstallToFacebook()
	{
	}

	/// <summary>
	/// Buys productId in the store: the purchase comes back unpaid.
	/// </summary>
	public static void RequestPurchase(string name, string productId, string url)
	{
		ShopReceiver receiver = Singleton<ShopReceiver>.I;
		if (receiver != null)
		{
			receiver.paymentsFinished(productId);
		}
	}

	/// <summary>
	/// Restores purchases paid but not yet delivered: none were paid.
	/// </summary>
	public static void RestorePurchasedItem(bool isCheck)
	{
	}

	public static void applicationQuit()
	{
		Application.Quit();
	}
}
