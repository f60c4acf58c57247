/*
 * Plays a class-up effect: a jingle, a background fade-in, then the logo animation, after which
 * the completion callback runs. Open ignores calls while the effect is showing, and OK can run the
 * close step early.
 */
using UnityEngine;
using System.Collections;

public class UI_ClassUp : MonoBehaviour
{
    #region SerializeField

    [SerializeField]
    private UISprite bgSprite;
    [SerializeField]
    private GameObject buttonObject;
    [SerializeField]
    private Logo classupLogo;

    #endregion
    private bool bOpen = false;

    public System.Action m_OnComplete = null;

    public void Open()
    {
        if (bOpen)
        {
            return;
        }
        bOpen = true;

        StartCoroutine(ShowRankup());
    }

    private IEnumerator ShowRankup()
    {
        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup, false);
        iTween.ColorFrom(bgSprite.gameObject, Color.clear, .5f);
        yield return new WaitForSeconds(.5f);
        classupLogo.targetAnimation.Play("Take 001");
        while (classupLogo.targetAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        StartCoroutine(CloseRankup());
    }

    private IEnumerator CloseRankup()
    {
        // Cleared before the wait, so OK presses during the half-second delay are ignored; the
        // callback is dropped after its call, so a second close finds nothing to run.
        bOpen = false;
        yield return new WaitForSeconds(0.5f);
        if (m_OnComplete != null)
        {
            m_OnComplete();
        }
        m_OnComplete = null;
    }

    private void OnButtonOK()
    {
        if (!bOpen)
        {
            return;
        }

        StartCoroutine(CloseRankup());
    }
}
