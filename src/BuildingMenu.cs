/*
 * Shows a row of action buttons above a selected building. Show turns buttons on or off based on
 * the category (category 5 gets only destroy, or complete and cancel) and on whether the building
 * is under construction. It then lays out the active children of baseObject in name order, centres
 * the row, and slides the buttons in one after another. Each click handler first closes this menu,
 * together with its skip and warning menus, and then hands off to the town manager, a dialog, the
 * skip menu or the info menu. Most paths end with CancelSelectBuilding(null). Level-up checks that
 * a next level exists, asks for confirmation, and then checks carpenters, crystal and materials
 * before it sends the request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine;


public class BuildingMenu : MonoBehaviour
{
	// Public Members
	public Building targetBuilding = null;


	// Serialize Section
	[SerializeField] UILabel		buildingNameLabel = null;
	[SerializeField] UIButton		actionButton = null;
	[SerializeField] UIButton		levelUpButton = null;
	[SerializeField] UIButton		completeButton = null;
	[SerializeField] UIButton		cancelButton = null;
	[SerializeField] UIButton		infoButton = null;
	[SerializeField] UIButton		moveButton = null;
	[SerializeField] UIButton		destroyButton = null;
	/// <summary>
	/// Parent of the buttons; Show lays out only its active children.
	/// </summary>
	[SerializeField] GameObject		baseObject = null;

	[SerializeField] BuildingWarningMenu warningMenu = null;
	[SerializeField] BuildingSkipMenu	skipMenu = null;


	// Pirvate Members
	List<Transform> buttonList = new List<Transform>();


	// Public Method
	public void Show(Building target)
	{
		targetBuilding = target;

		this.gameObject.SetActive(true);

		// Category 5 shows the name without a level; while under construction it offers complete
		// and cancel, and otherwise only destroy.
		if (target.Data.category == 5)
		{
			buildingNameLabel.text = target.Data.name;

			// 건축 중
			if (target.isStartup)
			{
				actionButton.gameObject.SetActive(false);
				levelUpButton.gameObject.SetActive(false);
				completeButton.gameObject.SetActive(true);
				cancelButton.gameObject.SetActive(true);
				infoButton.gameObject.SetActive(false);
				moveButton.gameObject.SetActive(false);
				destroyButton.gameObject.SetActive(false);
			}
			else
			{
				actionButton.gameObject.SetActive(false);
				levelUpButton.gameObject.SetActive(false);
				completeButton.gameObject.SetActive(false);
				cancelButton.gameObject.SetActive(false);
				infoButton.gameObject.SetActive(false);
				moveButton.gameObject.SetActive(false);
				destroyButton.gameObject.SetActive(true);
			}
		}
		else
		{
			// 건축 중
			if (target.isStartup)
			{
				buildingNameLabel.text = target.Data.name + "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level + ")";
				actionButton.gameObject.SetActive(false);
				levelUpButton.gameObject.SetActive(false);
				// Instant completion is offered only when the building has Info.
				completeButton.gameObject.SetActive(null != target.Info);
				cancelButton.gameObject.SetActive(true);
				infoButton.gameObject.SetActive(false);
				moveButton.gameObject.SetActive(false);
				destroyButton.gameObject.SetActive(false);
			}
			else
			{
				buildingNameLabel.text = target.Data.name + "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level + ")";
				levelUpButton.gameObject.SetActive(true);
				// Action appears only for a non-zero actionMode, and move only for a non-zero move
				// flag.
				actionButton.gameObject.SetActive(0 != target.Data.actionMode);
				completeButton.gameObject.SetActive(false);
				cancelButton.gameObject.SetActive(false);
				infoButton.gameObject.SetActive(null != target.Info);
				moveButton.gameObject.SetActive(0 != target.Data.move);
				destroyButton.gameObject.SetActive(false);
			}
		}

		// The list is rebuilt on every Show from the activation choices made above.
		buttonList.Clear();

		float totalWidth = 0.0f;
		{
			// Total width is the sum of collider widths plus 10 between neighbours; three 100-wide
			// buttons give 100 + 110 + 110 = 320, so the row starts at x = -160.
			for (int i = 0; i < baseObject.transform.childCount; ++i)
			{
				var tran = baseObject.transform.GetChild(i);

				// Buttons switched off above are skipped, both for width and for layout.
				if (false == NGUITools.GetActive(tran.gameObject))
					continue;

				buttonList.Add(tran);

				var collider = tran.GetComponent<BoxCollider>();
				totalWidth += collider.size.x;
				if (buttonList.Count > 1)
					totalWidth += 10.0f;
			}
			baseObject.transform.localPosition = new Vector3(-(totalWidth * 0.5f), 200.0f);

			// Screen order follows the objects' names, not their order in the hierarchy.
			buttonList.Sort(SortByName);

			float width = 0.0f;
			foreach (var button in buttonList)
			{
				// Each button sits at the running x; three 100-wide buttons land at 0, 110 and
				// 220.
				button.localPosition = new Vector3(width, 0.0f);
				width += button.GetComponent<BoxCollider>().size.x + 10.0f;
			}

			if (target.Data.category == 5)
			{
				// The destroy button's price label shows the money of the current level's row; it
				// expects children named ValueItem and ValueLabel.
				var valueItem = destroyButton.transform.FindChild("ValueItem");
				var valueLabel = valueItem.FindChild("ValueLabel").GetComponent<UILabel>();

				var levelUpInfo = target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);
				valueLabel.text = levelUpInfo.money.ToString();
			}
		}

		//애니 껍데기만 생성
		float delay = 0.0f;
		foreach (var button in buttonList)
		{
			// Each button starts 300 below and rises to 0 in 0.05 s; each one waits 0.05 s longer
			// than the last, so the third starts at 0.1 s.
			button.transform.localPosition = new Vector3(button.transform.localPosition.x, -300.0f);
			iTween.MoveTo(button.transform.gameObject, iTween.Hash(
				"y",		0.0f,
				"islocal",	true,
				"time",		0.05f,
				"delay",	delay,
				"easetype", iTween.EaseType.linear
			));
			delay += 0.05f;
		}
	}

	private static int SortByName(Transform a, Transform b)
	{
		// Culture-sensitive string comparison of the object names.
		return string.Compare(a.gameObject.name, b.gameObject.name);
	}

	public void Close()
	{
		// Handlers call Close before opening the skip or warning menu, because Close also shuts
		// those two menus.
		skipMenu.Close();
		warningMenu.Close();
		this.gameObject.SetActive(false);
	}


	// UI Event Method
	void OnClickMove()
	{
		Close();
		targetBuilding.OnMoving(Building.MoveMode.BuildingMove);
	}

	void OnClickAction()
	{
		Close();
		Singleton<TownManager>.I.OnAction(targetBuilding);
	}

	void OnClickInfo()
	{
		Close();

		Singleton<TownManager>.I.BuildingInfoMenu.Open(targetBuilding, result =>
		{
			Singleton<TownManager>.I.CancelSelectBuilding(null);
		});
	}

	void OnClickCancel()
	{
		// Cancelling only applies to a building under construction.
		if (false == targetBuilding.isStartup)
			return;

		Close();

		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CANCEL_MSG), (sel) =>
		{
			if (Dialog.Result.Yes == sel)
			{
				// The building is checked again because its state can change while the dialog is
				// open.
				if (null == targetBuilding) return;
				if (false == targetBuilding.isStartup) return;

				// The as cast means a building not in the construction state is left alone.
				var state = targetBuilding.StateContext.CurrentState as BuildingStateConstruction;
				if (null == state) return;
				state.CancelConstruct();
			}

			// The selection is cleared whatever the answer.
			Singleton<TownManager>.I.CancelSelectBuilding(null);
		});
	}

	void OnClickComplete()
	{
		if (false == targetBuilding.isStartup)
			return;

		Close();

		skipMenu.Open(targetBuilding, (result, count) =>
		{
			if (result)
			{
				// A true result completes construction now; false only clears the selection.
				if (null == targetBuilding) return;
				if (false == targetBuilding.isStartup) return;

				var state = (BuildingStateConstruction)targetBuilding.StateContext.CurrentState;
				if (null == state) return;
				state.ComplateNow();
			}
			else
			{
				Singleton<TownManager>.I.CancelSelectBuilding(null);
			}
		});
	}

	void OnClickDestroy()
	{
		Close();

		// Destroying needs free carpenters and materials for the current level; if either is
		// lacking, the selection is cleared and no request is sent.
		if (false == Singleton<TownManager>.I.CheckCarpentersFree())
		{
			Singleton<TownManager>.I.CancelSelectBuilding(null);
			return;
		}

		if (false == Singleton<TownManager>.I.CheckBuildingMaterial(targetBuilding.Data, targetBuilding.Level))
		{
			Singleton<TownManager>.I.CancelSelectBuilding(null);
			return;
		}

		Singleton<TownManager>.I.RequestServerDestroyBuilding(targetBuilding);
		Singleton<TownManager>.I.CancelSelectBuilding(null);
	}

	void OnClickLevelUp()
	{
		Close();

		//최대 레벨 체크
		if (targetBuilding.Data.cityBuildlingLevelMasterArr.FindIndex(o => o.bLevel == targetBuilding.Level + 1) == -1)
		{
			Singleton<TownManager>.I.CancelSelectBuilding(null);
			warningMenu.Open(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MAXLEVEL_MSG));
			return;
		}

		Singleton<TownManager>.I.BuildingConfirmMenu.Open(
			targetBuilding.Data.bId,
			targetBuilding.Level + 1,
			true,
			result =>
			{
				if (result)
				{
					//일꾼 체크
					if (false == Singleton<TownManager>.I.CheckCarpentersFree())
					{
						Singleton<TownManager>.I.CancelSelectBuilding(null);
						return;
					}

					var info = targetBuilding.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == targetBuilding.Level + 1);
					if (null == info)
					{
						Singleton<TownManager>.I.CancelSelectBuilding(null);
						return;
					}

					// With too little crystal the player is offered a purchase; when the purchase
					// UI closes it is destroyed and the selection cleared, and the level-up does
					// not resume.
					if (Singleton<GlobalDataManager>.I.m_Player.status.crystal < info.crystal)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
							Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), ret =>
							{
								if (ret == Dialog.Result.Yes)
								{
									var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
									// The purchase UI is placed under the system GUI camera with
									// unit scale at the origin.
									obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
									obj.transform.localScale = UnityEngine.Vector3.one;
									obj.transform.localPosition = UnityEngine.Vector3.zero;

									var purchase = obj.GetComponent<UI_Purchase>();
									purchase.m_OnClose = bPurchased =>
									{
										Destroy(purchase.gameObject);
										Singleton<TownManager>.I.CancelSelectBuilding(null);
									};
								}
								else
								{
									Singleton<TownManager>.I.CancelSelectBuilding(null);
								}
							});
					}
					else
					{
						if (false == Singleton<TownManager>.I.CheckBuildingMaterial(targetBuilding.Data, targetBuilding.Level + 1))
						{
							Singleton<TownManager>.I.CancelSelectBuilding(null);
							return;
						}

						//LevelUp Request
						Singleton<TownManager>.I.RequestServerLevelupBuilding(targetBuilding);
						Singleton<TownManager>.I.CancelSelectBuilding(null);
					}
				}
				else
				{
					Singleton<TownManager>.I.CancelSelectBuilding(null);
				}
			});
		// Runs right after Open returns, before the player has answered.
		Singleton<TownManager>.I.BuildingConfirmMenu.SetTutorial(false);
	}
}
