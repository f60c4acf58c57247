/*
 * Shows a finished building and waits for the player to select it before reporting completion.
 * Start swaps in the completed model and marks the state ready. During the build-wait tutorial it
 * also points a finger at a gold mine. Update reacts to selection only once ready. A building in
 * Destroy status is treated as a first-time build: its obstruction is removed and completion is
 * requested at once. Any other status is treated as an upgrade: the next-level model loads
 * asynchronously and the request is sent from the load callback. OnExit removes the tutorial
 * finger.
 */
using System;
using UnityEngine;

public class BuildingStateConstructionComplete : BuildingStateBase {

	bool bInit;
	bool bSelect;
	GameObject m_FingerObj;

	public BuildingStateConstructionComplete(Building b) : base(b) {
	}

	public override int GetID() {
		return 2;
	}

	public override void Start() {
		Singleton<TownManager>.I.RefreshTownInfo();

		//建築された時の見た目に変更
		string modelName = string.Empty;
		// Start reads owner.Info without a null check. Destroy-status buildings pick a model by
		// minimum footprint: 4x3 fails the 4x4 test and matches 3x3, giving index 3. Other
		// buildings pick by maximum footprint: 3x3 fails the 2x2 and 3x2 tests and gives index 3.
		if (owner.Info.status == (int)TownBuildingState.Destroy) {
			if (4 <= owner.GridX && 4 <= owner.GridZ) {
				modelName = TownManager.fukuroModelNames[5];
			} else if (3 <= owner.GridX && 3 <= owner.GridZ) {
				modelName = TownManager.fukuroModelNames[3];
			} else if (2 <= owner.GridX && 2 <= owner.GridZ) {
				modelName = TownManager.fukuroModelNames[1];
			} else {
				modelName = TownManager.fukuroModelNames[0];
			}
		} else {
			if (2 >= owner.GridX && 2 >= owner.GridZ) {
				modelName = TownManager.completeModelNames[1];
			} else if (3 >= owner.GridX && 2 >= owner.GridZ) {
				modelName = TownManager.completeModelNames[2];
			} else if (3 >= owner.GridX && 3 >= owner.GridZ) {
				modelName = TownManager.completeModelNames[3];
			} else if (4 >= owner.GridX && 3 >= owner.GridZ) {
				modelName = TownManager.completeModelNames[4];
			} else {
				modelName = TownManager.completeModelNames[5];
			}
		}
		owner.CreateModelObject(modelName);
		// Update ignores selection until this flag is set, which happens after the model has been
		// created.
		bInit = true;

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildWaitTutorial())
        {
            var bType = (Building.Type)owner.Info.bId;
            if (bType == Building.Type.GoldMine)
            {
                CreateTutorialFinger(owner.gameObject, 8);
            }
        }
	}

    public GameObject CreateTutorialFinger(GameObject parent, int depth)
    {
        // Destroying any earlier finger keeps at most one finger per state instance.
        if (null != m_FingerObj)
        {
            GameObject.Destroy(m_FingerObj);
            m_FingerObj = null;
        }

        m_FingerObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        m_FingerObj.transform.parent = parent.transform;
        m_FingerObj.transform.localScale = Vector3.one * 0.05F;

        var finger = m_FingerObj.GetComponent<UI_Finger>();
        finger.m_ConstTarget = owner.ModelObject;
        // The finger is lifted by the model's BoxCollider height, so the model must carry a
        // BoxCollider.
        finger.m_ConstPrevOffset = new Vector3(0.0f, owner.ModelObject.GetComponent <BoxCollider>().size.y);
        finger.m_ConstTargetCamera = Singleton<TownManager>.I.PlayerCanera;
        finger.m_IsAutoDestroy = true;
        finger.Depth = depth;

        return m_FingerObj;
    }

	public override void OnExit(IState next_state)
	{
        if (null != m_FingerObj)
        {
            GameObject.Destroy(m_FingerObj);
            m_FingerObj = null;
        }
	}

	public override IState Update() {
		if (!bInit) {
			return this;
		}
		if (null == owner.ModelObject) {
			return this;
		}
		// The flag is cleared first, so each selection is handled exactly once.
		if (bSelect) {
			bSelect = false;
			Singleton<TownManager>.I.CancelSelectBuilding(owner);
			if ((int)TownBuildingState.Destroy == owner.Info.status) {
				// 初回の建築完了
				Singleton<TownManager>.I.DestroyObstructBuilding(owner);
				TimeSpan endTime = System.TimeSpan.Parse(owner.Info.buildRestTime);
				TimeSpan remainingTime = endTime - (new System.TimeSpan(System.DateTime.Now.Ticks - owner.ConstructStartTime.Ticks));
				// The flag sent to the server is true when rest time still remains, meaning
				// completion came earlier than scheduled.
				Singleton<TownManager>.I.RequestServerConstructCompleteBuilding(owner, (0L < remainingTime.Ticks));
			} else {
				// なんかしらのアップグレード
				BuildingModel.BuildingInfo nextInfo = owner.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == owner.Level);
				owner.CreateModelObjectAsync(nextInfo.modelId, (GameObject retObj) => {
					owner.isStartup = false;
					owner.OnIdle();
					owner.PlayCompleteEffect();
					// The remaining time is computed inside the callback, so it reflects the
					// moment the async load finishes.
					TimeSpan endTime = System.TimeSpan.Parse(owner.Info.buildRestTime);
					TimeSpan remainingTime = endTime - (new System.TimeSpan(System.DateTime.Now.Ticks - owner.ConstructStartTime.Ticks));
					Singleton<TownManager>.I.RequestServerConstructCompleteBuilding(owner, (0L < remainingTime.Ticks));
				});
			}
		}
		return this;
	}

	public override void OnSelect() {
		bSelect = true;
	}
}
