/*
 * Slides a one-line text dialog into view, holds it, then slides it out and hides it. Open starts
 * the object at the begin position and tweens it to the target; on arrival a second, delayed tween
 * moves it to the end position, and that tween's completion calls OnCloseComplete to deactivate
 * the object and fire the stored callback.
 */
using UnityEngine;
using System;

public class UI_LineDialog : MonoBehaviour {

    public class LineDialogOpenInfo
    {
        public float m_ScrollSpeed = 2000f;
        public float m_ShowTimeSec = 2f;
        /// <summary>
        /// Positions are local, so the defaults start 1300 units above, stop 250 below and exit
        /// 1300 below; at speed 2000 the 1550-unit entry takes about 0.78 seconds.
        /// </summary>
        public Vector3 m_BeginPosition = Vector3.up * 1300f;
        public Vector3 m_TargetPosition = Vector3.down * 250f;
        public Vector3 m_EndPosition = Vector3.down * 1300f;

        public iTween.EaseType m_InEaseType = iTween.EaseType.easeOutExpo;
        public iTween.EaseType m_OutEaseType = iTween.EaseType.easeInExpo;
    }

    [SerializeField]
    private UILabel m_LabelBody;

    public Action m_CompleteHandle = null;
  
  public void Init()
  {
        gameObject.SetActive(false);
  }

    public bool IsEnable()
    {
        return gameObject.activeInHierarchy;
    }


    public void Open(string text, LineDialogOpenInfo info, Action onComplete = null)
    {
        gameObject.SetActive(true);
        iTween.StopAndCompleteByName(gameObject, "OpenLineDialog");

        m_CompleteHandle = onComplete;
        gameObject.SetActive(true);

        // Resetting here makes every open start from the begin point, wherever an earlier run
        // stopped.
        gameObject.transform.localPosition = info.m_BeginPosition;
        m_LabelBody.text = text;
        iTween.MoveTo(gameObject, iTween.Hash(
                "name", "OpenLineDialog"
                , "position", info.m_TargetPosition
                , "speed", info.m_ScrollSpeed
                , "islocal", true
                , "easetype", info.m_InEaseType
                , "oncomplete", new Action(() => {
                    // The delay keeps the text at the target for m_ShowTimeSec before the exit
                    // begins.
                    iTween.MoveTo(gameObject, iTween.Hash(
                        "name", "OpenLineDialog"
                        , "position", info.m_EndPosition
                        , "delay", info.m_ShowTimeSec
                        , "speed", info.m_ScrollSpeed
                        , "islocal", true
                        , "easetype", info.m_OutEaseType
                        , "oncomplete", new Action(() => 
                        {
                                OnCloseComplete();
                        })));
                })
                ));
    }

    public virtual void Close()
    {
        iTween.StopAndCompleteByName(gameObject, "OpenLineDialog");
    }

    public void OnCloseComplete()
    {
        gameObject.SetActive(false);
        if (m_CompleteHandle != null)
        {
            // The field is cleared before the call, so a callback that reopens the dialog keeps
            // its new handler.
            var temp = m_CompleteHandle;
            m_CompleteHandle = null;
            temp();
        }
    }
}
