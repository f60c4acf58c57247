/*
 * Flies the town camera to ActionBuilding over one second. Camera move and zoom are locked and the
 * screen fades out during the flight. Afterwards it fades in, tells TownManager the action is
 * complete, and returns null.
 */
using UnityEngine;

public class TownStateActionMove : StateBase<TownManager> {
	public TownStateActionMove(TownManager b) : base(b) {
	}

	/// <summary>
	/// Must be assigned before Start, which reads its model's rotation.
	/// </summary>
	public Building ActionBuilding {
		get;
		set;
	}

	public override int GetID() {
		return 3;
	}

	public override void Start() {
		base.Start();
		timer = 0F;
		owner.MainCamera.IsEnableMove = false;
		owner.MainCamera.IsEnableZoom = false;
		startPos = owner.MainCamera.DragEndPos;
		startPolar = owner.MainCamera.EditPolar;
		endPolar.d = 0F;
		// The camera ends up looking at the building from 90 degrees off its yaw, pitched at 75
		// degrees, with zero distance.
		endPolar.h = ActionBuilding.ModelObject.transform.rotation.eulerAngles.y + 90.0f;
		endPolar.v = 75F;
		Singleton<TransitionManager>.I.FadeOut(0.5F, 0.5F, null, null);
	}

	public override IState Update() {
		base.Update();
		if (timer >= time) {
			Singleton<TransitionManager>.I.FadeIn(0F, 0.5F, null, null);
			Singleton<TownManager>.I.OnActionComplete(ActionBuilding);
			return null;
		}
		float rate = timer / time;
		// Ease-in curve: at half time the rate is 1 - cos(45°), about 0.29.
		rate = 1F - Mathf.Cos(Mathf.Deg2Rad * rate * 90F);
		owner.MainCamera.DragEndPos = Vector3.Lerp(startPos, ActionBuilding.ModelObject.transform.position + new Vector3(0f, 1.5f, 0f), rate);
		owner.MainCamera.EditPolar = Polar.Lerp(startPolar, endPolar, rate);
		// The timer advances after the camera is positioned, so the frame that reaches time ends
		// the move without applying rate 1.
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		return this;
	}

	private const float time = 1f;
	public TownManager.ActionMode actionMode;
	private float timer;
	private Vector3 startPos = Vector3.zero;
	private Polar startPolar = new Polar();
	private Polar endPolar = new Polar();
}
