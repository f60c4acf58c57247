/*
 * Keeps the UI root's manual height in step with the screen's aspect ratio for a fixed width,
 * every frame and also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIRootStretch : MonoBehaviour
{
    [SerializeField]
    private UIRoot m_UIRoot;

    [SerializeField]
    private float m_ManualWidth;

    void Update()
    {
        var rate = (float)Screen.height / (float)Screen.width;

        // Example: a width of 640 on a 640×1136 screen gives 1136; the cast truncates.
        this.m_UIRoot.manualHeight = (int)( this.m_ManualWidth * rate );
    }
}
