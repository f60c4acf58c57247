/*
 * Drives a building that is under construction. Start either resumes construction from server data
 * or shows a scaffolding model picked by footprint, and in both cases assigns a carpenter. Update
 * then turns the remaining build time into a progress bar and finishes construction once that time
 * reaches zero. Cancelling and instant completion are entry points called from outside. Each one
 * either asks TownManager to contact the server or hands the building back through
 * OnConstructionComplete.
 */
using System;
using UnityEngine;

public class BuildingStateConstruction : BuildingStateBase {

	/// <summary>
	/// Set on the first cancel so that later calls do not send a second server request.
	/// </summary>
	bool bCancel;

	public BuildingStateConstruction(Building b) : base(b) {
	}

	public override int GetID() {
		return 1;
	}

	/// <summary>
	/// Read only in Start, so it must be set before Start runs for the carpenter to begin working.
	/// </summary>
	public bool IsWorking {
		get;
		set;
	}

	public override void Start() {
		bool isConstructing = false;
		if (null != owner.Info)
			isConstructing = (int)TownBuildingState.Destroy == owner.Info.status;
		// Resumed data only refreshes the carpenter and progress. No scaffolding model is created
		// on this path.
		if (isConstructing) {
			// 建築途中データ
			owner.isStartup = true;
			owner.SetCharacter(Singleton<TownManager>.I.GetCarpenter(owner));
			owner.ProgressSlider.value = 0F;
			Singleton<TownManager>.I.RefreshTownInfo();
		} else {
			// 工事中足場を表示
			string modelName = string.Empty;
			// Scaffold size follows the grid footprint. For example, 3x2 uses index 2, 4x3 uses
			// index 4, and any footprint not listed here, such as 2x3, falls back to index 5.
			if (owner.GridX == 2 && owner.GridZ == 2) {
				modelName = TownManager.constructModelNames[1];
			} else if (owner.GridX == 3 && owner.GridZ == 2) {
				modelName = TownManager.constructModelNames[2];
			} else if (owner.GridX == 3 && owner.GridZ == 3) {
				modelName = TownManager.constructModelNames[3];
			} else if (owner.GridX == 4 && owner.GridZ == 3) {
				modelName = TownManager.constructModelNames[4];
			} else {
				modelName = TownManager.constructModelNames[5];
			}
			owner.CreateModelObject(modelName);
			owner.isStartup = true;
			Character carpenter = Singleton<TownManager>.I.GetCarpenter(owner);
			owner.SetCharacter(carpenter);
			// The cast assumes the carpenter from GetCarpenter is driven by a
			// TownCarpenterController.
			if(IsWorking){
				TownCarpenterController controller = (TownCarpenterController)carpenter.controller;
				controller.StartWorking();
			}
			owner.ProgressSlider.value = 0F;
			Singleton<TownManager>.I.RefreshTownInfo();
		}
	}

	public override IState Update() {
		// Progress is not computed until Start has flagged the owner as started up.
		if (!owner.isStartup) {
			return this;
		}

		if (null == owner.Info) {
			if (owner.ProgressObject.activeInHierarchy) {
				owner.ProgressObject.SetActive(false);
			}
			return this;
		}
		// With no rest time string there is nothing to count down, so the bar stays hidden.
		if (string.IsNullOrEmpty(owner.Info.buildRestTime)) {
			if (owner.ProgressObject.activeInHierarchy) {
				owner.ProgressObject.SetActive(false);
			}
			return this;
		}

		if (!owner.ProgressObject.activeInHierarchy) {
			owner.ProgressObject.SetActive(true);
		}

		// The remaining time is the rest time minus the time elapsed since ConstructStartTime. For
		// example, a rest of 00:10:00 with 2 minutes elapsed leaves 8 minutes. If the building's
		// total time is 600 seconds, the slider shows 1 - 480/600 = 0.2.
		TimeSpan endTime = System.TimeSpan.Parse(owner.Info.buildRestTime);
		TimeSpan remainingTime = endTime - (new System.TimeSpan(System.DateTime.Now.Ticks - owner.ConstructStartTime.Ticks));

		owner.ProgressSlider.value = 1f - (float)(remainingTime.TotalSeconds / owner.GetBuildingInfo().time);
		owner.ProgressLabel.text = TownManager.GetRemainingTimeString(remainingTime);
		// This check runs every frame, so completion fires as soon as the remaining time is zero
		// or negative.
		if (0 >= remainingTime.Ticks) {
			ComplateConstruct();
		}

		return this;
	}

	public void CancelConstruct() {
		if (bCancel) {
			return;
		}
		bCancel = true;
		Singleton<TownManager>.I.RequestServerConstructCancelBuilding(owner);
	}

	public void ComplateNow() {
		ComplateConstruct(true);
	}

	/// <summary>
	/// Deselects the building and hides the progress bar before handing off. bNow tells the owner
	/// whether completion was forced.
	/// </summary>
	private void ComplateConstruct(bool bNow = false) {
		Singleton<TownManager>.I.CancelSelectBuilding(owner);
		owner.ProgressObject.SetActive(false);
		owner.OnConstructionComplete(bNow);
	}

	public override void OnSelect() {
		owner.SetSelect(true);
	}

	public override void OnUnselect() {
		owner.SetSelect(false);
	}
}
