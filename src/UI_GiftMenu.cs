/*
 * Shows a confirmation panel listing the items a gift costs, each with the player's stock, and
 * reports OK or Cancel through the callback given to Open. Open fills the fixed slot list in order
 * and hides slots past the item count, then centers the row and lays the visible slots out left to
 * right in name order. Items the player cannot cover get a fade overlay and a stock count that
 * pulses toward red, while covered items have any earlier pulse removed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_GiftMenu : MonoBehaviour {
	[Serializable]
	public class ItemInfo {
		public GameObject itemObject;
		public UISprite invalidFade;
		public UITexture itemTexture;
		public UILabel needCount;
		public UILabel posessionLabel;
		public UILabel posessionCount;
	}

	[SerializeField]
	private GameObject itemsBase;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel commentLabel;
	[SerializeField]
	private List<ItemInfo> itemInfos;

	/// <summary>
	/// Horizontal spacing between slots in local units; the row's total width is this times the
	/// number of visible slots.
	/// </summary>
	private static readonly float itemWidth = 125f;
	private Action<bool> callbackComplete;

	
	public void Open( string charaName, List<TownModel.EvoluCosts> items, Action<bool> onComplete ) {
		callbackComplete = onComplete;

		gameObject.SetActive( true );
		titleLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GIFT_TITLE );
		commentLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GIFT_DESCRIPTION ), charaName );

		float totalWidth = 0f;
		List<Transform> sortedTransforms = new List<Transform>();

		// Slots beyond items.Count are hidden; items beyond itemInfos.Count are never shown.
		for( int i = 0; i < itemInfos.Count; ++i ){
			if( items.Count <= i ){
				itemInfos[i].itemObject.SetActive( false );

			} else {
				// An item missing from the player's stock counts as 0 owned.
				ItemModel.Param item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( ( ItemModel.Param o ) => o.iId == items[i].iId );
				itemInfos[i].itemObject.SetActive( true );
				itemInfos[i].posessionLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_POCESSION);
				var num = 0;
				if( null != item ){
					num = item.num;
				}
				itemInfos[i].posessionCount.text = num.ToString();
				// Enough means a need above zero that the stock covers; a need of 0 or less also
				// takes the not-enough branch and gets the warning look.
				if( 0 < items[i].num && items[i].num <= num ){
					itemInfos[i].invalidFade.gameObject.SetActive( false );
					// Tweens added by an earlier Open are removed so a slot reused for an
					// affordable item stops pulsing.
					TweenColor tween = itemInfos[i].posessionCount.GetComponent<TweenColor>();
					if ( tween != null ) {
						Destroy( tween );
					}
					tween = itemInfos[i].posessionLabel.GetComponent<TweenColor>();
					if ( tween != null ) {
						Destroy( tween );
					}
				} else {
					itemInfos[i].invalidFade.gameObject.SetActive( true );
					// PingPong cycles the count and its label between a fixed color and red, one
					// second each way.
					TweenColor tween = itemInfos[i].posessionCount.GetComponent<TweenColor>();
					if ( tween == null ) {
						tween = itemInfos[i].posessionCount.gameObject.AddComponent<TweenColor>();
					}
					tween.from = new Color( 0.2901961f, 0.21568628f, 0.0f, 1.0f );
					tween.to = Color.red;
					tween.duration = 1.0f;
					tween.style = UITweener.Style.PingPong;

					tween = itemInfos[i].posessionLabel.GetComponent<TweenColor>();
					if ( tween == null ) {
						tween = itemInfos[i].posessionLabel.gameObject.AddComponent<TweenColor>();
					}
					tween.from = new Color( 0.2901961f, 0.21568628f, 0.0f, 1.0f );
					tween.to = Color.red;
					tween.duration = 1.0f;
					tween.style = UITweener.Style.PingPong;
				}
				itemInfos[i].needCount.text = "x " + items[i].num.ToString();
				LoadItemTexture( itemInfos[i].itemTexture, items[i].iId );

				sortedTransforms.Add( itemInfos[i].itemObject.transform );
				totalWidth += itemWidth;
			}
		}

		// The base moves left by half the total width: three items give 375 wide and x -187.5,
		// with slots at 0, 125 and 250.
		itemsBase.gameObject.transform.localPosition = new Vector3( -( totalWidth * 0.5f ), 0f );
		// 位置調整
		sortedTransforms.Sort( new Comparison<Transform>( SortByName ) );
		for( var i = 0; i < sortedTransforms.Count; ++i ){
			sortedTransforms[i].transform.localPosition = new Vector3( i * itemWidth, 0f );
		}
	}

	private static int SortByName( Transform a, Transform b ){
		return string.Compare( a.name, b.name );
	}
	private void LoadItemTexture( UITexture texture, int itemId ){
		texture.gameObject.SetActive( false );
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			ItemModel.GetImagePath( itemId ), this,
			delegate( AssetModel asset ) {
				if ( asset == null ) {
					return;
				}
			
				if ( texture != null ) {
					texture.mainTexture = asset.asset as Texture2D;
					texture.gameObject.SetActive( true );
				}
			} ) );
	}
	

	/// <summary>
	/// The menu is hidden before the callback runs, so the callback can open it again.
	/// </summary>
	private void OnButtonCancel(){
		gameObject.SetActive( false );
		if( null != callbackComplete){
			callbackComplete(false);
		}
	}

	private void OnButtonOK(){
		gameObject.SetActive( false );
		if( null != callbackComplete){
			callbackComplete(true);
		}
	}
}
