/*
 * Idle building state: selects the building and refreshes town info on start, then toggles
 * selection through the hooks while staying current.
 */
using UnityEngine;

public class BuildingStateIdle : BuildingStateBase {

	public BuildingStateIdle(Building b) : base(b) {
	}

	public override int GetID() {
		return 0;
	}

	public override void Start() {
		owner.SetSelect(true);
		Singleton<TownManager>.I.RefreshTownInfo();
	}

	public override IState Update() {
		return this;
	}

	public override void OnSelect() {
		owner.SetSelect(true);
	}

	public override void OnUnselect() {
		owner.SetSelect(false);
	}
}
