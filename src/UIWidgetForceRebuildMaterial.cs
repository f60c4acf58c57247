/*
 * Each frame flags the widget's draw call for a reset and a material rebuild, falling back to a
 * widget on the same object when none is assigned.
 */
using UnityEngine;

/// <remarks>
/// UIRootがアタッチされていないGameObject用
/// EditorMode時には、正常に動作しないことがあります
/// </remarks>
public class UIWidgetForceRebuildMaterial : MonoBehaviour
{
    public UIWidget m_UIWidget;

    private void OnEnable()
    {
        if (m_UIWidget == null)
        {
            m_UIWidget = GetComponent<UIWidget>();
        }
    }

    void Update()
    {
        if (m_UIWidget != null)
        {
            //変更された事を知らせる
            if (m_UIWidget.drawCall != null)
            {
                // Nothing is flagged until the widget has a draw call; from then on the flags are
                // set again every frame.
                m_UIWidget.drawCall.mReset = m_UIWidget.drawCall.mRebuildMat = true;
            }
        }
    }
}
