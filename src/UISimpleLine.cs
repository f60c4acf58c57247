/*
 * Stretches a UITexture from a start transform to an end transform by moving, sizing and rotating
 * this object. m_RunOnlyOnce chooses whether this happens once in Start or every frame in Update.
 */
using UnityEngine;

/// <summary>
/// 2点間にGUIテクスチャを張る
/// </summary>
public class UISimpleLine : MonoBehaviour
{
    public bool m_RunOnlyOnce;

    public UITexture m_UITexture;

    /// <summary>
    /// 始点
    /// </summary>
    public Transform m_PointBegin;

    /// <summary>
    /// 終点
    /// </summary>
    public Transform m_PointEnd;

    void Start()
    {
        if (m_RunOnlyOnce)
        {
            Constrain();
        }
    }

    void Update()
    {
        if (!m_RunOnlyOnce)
        {
            Constrain();
        }
    }

    private void Constrain()
    {
        if (m_UITexture == null)
        {
            m_UITexture = GetComponent<UITexture>();
        }

        if (m_UITexture == null)
        {
            return;
        }

        if (m_PointBegin == null)
        {
            m_PointBegin = this.transform;
        }

        // Begin was defaulted just above, so only a missing end hides the texture.
        var hasInfo = (m_PointBegin != null) && (m_PointEnd != null);
        m_UITexture.enabled = hasInfo;

        if (!hasInfo)
        {
            return;
        }

        m_UITexture.pivot = UIWidget.Pivot.Top;

        transform.position = m_PointBegin.position;

        var diff = m_PointEnd.position - transform.position;

        // The length is divided by the object's world Z scale to turn it into the widget height in
        // its own units.
        m_UITexture.height = (int)(diff.magnitude / transform.lossyScale.z);

        var rad = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        // With the top pivot the texture extends along local −Y, and adding 90 degrees turns that
        // onto diff; an end straight to the right gives 0 + 90 = 90 degrees.
        var deg = rad + 90f;

        transform.rotation = Quaternion.AngleAxis(deg, Vector3.forward);
    }
}
