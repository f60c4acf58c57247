/*
 * Update polls each frame and calls m_OnAnimationEnd once when neither the background Animation
 * nor the logo's Animation component is playing, then clears it so it never fires twice.
 */
using UnityEngine;
using System;

public class UI_TitleBack : MonoBehaviour {
    [SerializeField]
    private Animation m_AnimationBG;
    [SerializeField]
    private Animator m_AnimatorLogo;
    [SerializeField]
    private GameObject logoObject;

    public System.Action m_OnAnimationEnd;

    public GameObject LogoObject {
        get { return logoObject; }
    }

    public bool IsPlaying() {
        return (m_AnimationBG.isPlaying || ((null != m_AnimatorLogo.animation) && m_AnimatorLogo.animation.isPlaying));
    }

    void Update() {
        if ((m_OnAnimationEnd != null && !IsPlaying())) {
            m_OnAnimationEnd();
            m_OnAnimationEnd = null;
        }
    }
}
