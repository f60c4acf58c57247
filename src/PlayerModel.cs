/*
 * Holds the player's out-game state as received from the server: info, status, stock cards,
 * weapons and items, decks and town. RefreshDecks links each deck unit to its stock card and
 * weapon, and CurrentDeck picks a deck using the deck number kept in the common save data.
 * StaminaRecovery asks the player to confirm, then calls RequestStaminaRecovery, which answers
 * each server result with a dialog. On success it replaces status and refreshes the top menu.
 * Every path reports its outcome through the caller's onComplete, except when the player declines
 * a retry after an unknown error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public UserInfoModel.Param info = new UserInfoModel.Param ();
		public UserStatusModel.Param status = new UserStatusModel.Param ();	// status += addParameter (等価装備効果)
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter ();	// 等価装備効果ステータス上昇パラメータ
		public List<CardModel.Param> stockCards = new List<CardModel.Param> ();
		public List<WeaponModel.Param> stockWeapons = new List<WeaponModel.Param> ();
		public List<ItemModel.Param> stockItems = new List<ItemModel.Param> ();
		public List<DeckModel.Param> decks = new List<DeckModel.Param> ();
		public TownModel.Param town = new TownModel.Param ();	// タウン

		/// <summary>
		/// For every unit in every deck, finds the first stock card with the same ucId and the
		/// first stock weapon with the same uwId. A unit with no match gets null, so Card and
		/// Weapon reflect the stock lists only as they were at the last call.
		/// </summary>
		public void RefreshDecks ()
		{
			foreach (var deck in decks) {
				foreach (var unit in deck.units) {
					var units = from c in stockCards where c.ucId == unit.ucId select c;
					unit.Card = units.FirstOrDefault ();
					var weapons = from w in stockWeapons where w.uwId == unit.uwId select w;
					unit.Weapon = weapons.FirstOrDefault ();

					// Assigning TownParam to itself runs its setter again, after Card and Weapon
					// have been set.
					unit.TownParam = unit.TownParam; // 強制上書き
				}
			}
		}

		// デフォルトで選択されているデッキを返す
		public DeckModel.Param CurrentDeck {
			get {
				if (decks == null) 					return null;
				if (decks.Count <= 0) 				return null;
				int deckNo = Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo; //現在のデッキ番号
				// A saved number outside the list, for example 3 when there are 2 decks, is reset
				// to 0 and also written back to the save data.
				if (deckNo < 0 || deckNo >= decks.Count) Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo = deckNo = 0;

				return decks [deckNo];
			}
		}

		// デッキからヒーローを返す
		public UnitModel.Param GetHeroUnit ()
		{
			foreach (var deck in decks) {
				// Decks are searched in list order, so the first deck holding a unit with this
				// card ID wins; null if no deck has one.
				var hero = deck.units.Find (o => o.Card != null && o.Card.cardId == 10100000);
				if (hero != null) {
					return hero;
				}
			}

			return null;
		}

		// スタミナ回復要求
		public void StaminaRecovery (Action<bool> onComplete)
		{
			// Only Yes goes on to the server request; No reports false without sending anything.
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.YesNo,
				"ジュエルを使用してスタミナを回復しますか？",
				delegate(Dialog.Result sel) {
						
				if (sel == Dialog.Result.No) {
					// ダイアログだけ出して、中断する。
					onComplete(false);
					return;
				}
					
				this.RequestStaminaRecovery(onComplete);
			}
			);
		}

		private void RequestStaminaRecovery (Action<bool> onComplete)
		{
			var sendParam = new UserStaminaRecoverySendParam ();
			// Sends the crystal count the client currently holds with the request.
			sendParam.nowCrystal = status.crystal;
			Singleton<NetworkManager>.I.Request<UserStaminaRecoverySendParam, UserStaminaRecoveryModel> (
				UserStaminaRecoveryModel.URL, sendParam

				, delegate(UserStaminaRecoveryModel ret) {
					switch (ret.Error) {
					case App.Network.Error.None:
						//ダイアログ出して閉じると終了：スタミナ回復成功
						Singleton<UIManager>.I.CommonUI.OpenDialog (
							Dialog.Type.OK
						, "スタミナを回復しました。"
						, delegate(Dialog.Result s) {
								// The new status is stored only when the player closes the success
								// dialog, and onComplete(true) comes after the top menu refresh.
								status = ret.result.userStatus;
								if (Singleton<OutGameManager>.IsValid ()) {
									Singleton<OutGameManager>.I.Menu.RefreshTopMenu ();
								}
								onComplete (true);
							}
						);
						break;
					// An empty crystal balance and an insufficient one are handled the same way.
					// Both end in onComplete(false), even after a purchase, and that call comes
					// only once the purchase screen closes.
					case App.Network.Error.ERR_USER_CRYSTAL_EMPTY:
					case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
						//ダイアログ出して閉じると終了：スタミナ回復失敗（クリスタルが足りないので課金）
						Singleton<SoundManager>.I.Play (SoundManager.SE.cancel, false, 0.0f);
						Singleton<UIManager>.I.CommonUI.OpenDialog (
							Dialog.Type.YesNo
						, "ジュエルが不足しています。購入しますか？"
						, delegate(Dialog.Result s) {
								if (s == Dialog.Result.Yes) {
									// The purchase prefab is parented to the system GUI camera at
									// unit scale and local origin, and destroys itself through
									// m_OnClose.
									var obj = UnityEngine.GameObject.Instantiate (Resources.Load ("UI/Prefabs/UI_Purchase")) as GameObject;
									obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
									obj.transform.localScale = Vector3.one;
									obj.transform.localPosition = Vector3.zero;

									var purchase = obj.GetComponent<UI_Purchase>();
									purchase.m_OnClose = delegate(bool purchased) {
											GameObject.Destroy(purchase.gameObject);
											onComplete(false);
									};
								} else {
									onComplete (false);
								}
						}
						);
						break;
					// Stamina already at maximum is reported as true, not as a failure.
					case App.Network.Error.ERR_USER_STAMINA_MAX:
						//ダイアログ出して閉じると終了：スタミナは既に最大まで回復しています
						Singleton<SoundManager>.I.Play (SoundManager.SE.cancel, false, 0.0f);
						Singleton<UIManager>.I.CommonUI.OpenDialog (
							Dialog.Type.OK
						, "スタミナは既に最大まで回復しています。"
						, delegate(Dialog.Result s) {
								onComplete (true);
							}
						);
						break;
					// For any other error, Yes repeats the same request with the same callback. No
					// switches to the Fatal scene and never calls onComplete.
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog (
							Dialog.Type.YesNo
						, ret.Error
						, delegate(Dialog.Result s) {
								if (s == Dialog.Result.Yes) {
									RequestStaminaRecovery (onComplete);
								} else {
									SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
								}
							}
						);
						break;
					}
				}
			, ""
			);
		}

		// 指定アイテムの所持数
		public int GetStockItemNum (int iId)
		{
			// Returns num of the first stock entry with a matching iId, or 0 when the player holds
			// none.
			int num = 0;
			foreach (var item in stockItems) {
				if (item.iId == iId) {
					num = item.num;
					break;
				}
			}
			return num;
		}
	}

	public Param result;
}
