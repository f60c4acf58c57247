/*
 * Turns screen drags that begin on this object's collider into messages sent to a target object.
 * Each message carries this component, so receivers can read the drag step. A drag start whose ray
 * hits this object arms the component. Each drag event then updates Direction and sends the
 * message, and the drag end disarms it. LastPos and the armed flag are the state the three gesture
 * handlers share.
 */
using UnityEngine;

/// <summary>
/// プレイヤー移動用
/// </summary>
[AddComponentMenu("NGUI/Interaction Ex/Button Drag Message")]
public class UIButtonDragMessage : MonoBehaviour
{
    public GameObject m_Target;

    public string m_FunctionName = "OnDrag";

    /// <summary>
    /// Set only when a drag starts on this object, so drags that start elsewhere are ignored until
    /// the next start.
    /// </summary>
    private bool m_RecvDragEvent;

    /// <summary>
    /// 前回座標
    /// </summary>
    public Vector2 LastPos { get; private set; }

    /// <summary>
    /// 方向
    /// </summary>
    public Vector2 Direction { get; private set; }

    void Start()
    {
        // The gesture events are static, so the handlers are removed again in OnDestroy to stop
        // them reaching a destroyed component.
        Gesture.onDraggingE += OnDragging;
        Gesture.onDraggingStartE += OnDraggingStart;
        Gesture.onDraggingEndE += OnDraggingEnd;
    }

    void OnDestroy()
    {
        Gesture.onDraggingE -= OnDragging;
        Gesture.onDraggingStartE -= OnDraggingStart;
        Gesture.onDraggingEndE -= OnDraggingEnd;
    }

    void OnDragging(DragInfo info)
    {
        if (m_RecvDragEvent == false)
        {
            return;
        }

        // Direction is the step since the previous event, not since the drag start: with LastPos
        // (100,200) and pos (110,195) it is (10,-5).
        this.Direction = info.pos - this.LastPos;

        if (string.IsNullOrEmpty(m_FunctionName))
        {
            m_FunctionName = "OnDrag";
        }

        if (m_Target == null)
        {
            m_Target = base.gameObject;
        }

        // LastPos is advanced only after the message, so receivers still see the previous point
        // alongside Direction.
        this.m_Target.SendMessage(m_FunctionName, this, SendMessageOptions.DontRequireReceiver);

        LastPos = info.pos;
    }

    void OnDraggingStart(DragInfo info)
    {
        if (RayCast(info.pos) == false)
        {
            return;
        }
        LastPos = info.pos;
        m_RecvDragEvent = true;
    }

    void OnDraggingEnd(DragInfo info)
    {
        m_RecvDragEvent = false;
    }

    private bool RayCast(Vector2 pos)
    {
        var ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(pos);
        var mask = (Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask.value);
        // Uses the UI camera's range when it is positive, else the clip depth; near 0.3 and far
        // 1000 give 999.7.
        var distance = (Singleton<UIManager>.I.UICamera.rangeDistance > 0f) ?
                             Singleton<UIManager>.I.UICamera.rangeDistance :
                             Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane;

        RaycastHit hitInfo;

        if (Physics.Raycast(ray, out hitInfo, distance, mask) == false)
        {
            return false;
        }

        // True only when the nearest hit is this object's own collider, so a collider in front of
        // it blocks the drag.
        return (hitInfo.collider.gameObject == base.gameObject) ? true : false;
    }
}
