/*
 * Plays a one-time event on entering the town. Start hides the main and UI cameras, runs a
 * color-in transition, and opens a talk. When the talk closes, the screen colors out to white for
 * two seconds. A further two-second iTween follows, with an empty update step, before its
 * completion restores the cameras, destroys the talk, marks that talk as read in save data, and
 * forces TownStateSetup.
 */
using UnityEngine;
using System;

public class TownStateAppearEvent : StateBase<TownManager> 
{

	public TownStateAppearEvent(TownManager b) : base(b) 
	{}

	public override int GetID() {
		return 6;
	}

    static Action<float> amt;

    public override void Start() 
    {
        owner.MainCamera.gameObject.SetActive(false);
        Singleton<UIManager>.I.UICamera.camera.enabled = false;

        Singleton<TransitionManager>.I.ColorIn(new TransitionManager.TransitionInfo());

        owner.m_Talk = Singleton<UIManager>.I.CommonUI.OpenTalk(
            "talk_area_01_clear",
            owner.gameObject,
            () => 
            {
                var info = new TransitionManager.TransitionInfo();
                info.color = Color.white;
                info.time = 2.0F;
                info.onComplete = () => {
                    // FadeOutが終わったら次のStateへ
                    Action<float> ani = (float v) =>{
                    } ;
                    // The talk is destroyed here because auto-destroy is turned off below, which
                    // keeps it alive until this point.
                    Action complete=() =>{
				        this.owner.m_Talk.Destroy();
		                this.owner.MainCamera.gameObject.SetActive(true);
						Singleton<UIManager>.I.UICamera.camera.enabled = true;
		                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk("talk_area_01_clear");
				        // The new state is forced, so it replaces this one even though it is
				        // called from a tween callback.
				        this.owner.State.SetState(new TownStateSetup(owner), /*force:*/ true);
                    };

				    iTween.ValueTo(owner.gameObject, iTween.Hash(
							"from", 0, 
							"to", 1, 
							"time", 2, 
							"onupdate", ani, 
							"oncomplete", complete
						)
					);
                };
                Singleton<TransitionManager>.I.ColorOut(info);
            }
        );

        owner.m_Talk.m_AutoDestroy = false;    
    }
}
