/*
 * Sends a message to a target object whenever a short tap lands on this object's collider. It uses
 * the same UI camera ray test as the drag variant. The tap position is kept in m_Pos, and
 * receivers get this component as the message argument.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction Ex/Button Short Tap Message")]
public class UIButtonShortTapMessage : MonoBehaviour
{
    public GameObject m_Target;

    public Vector2 m_Pos;

    public string m_FunctionName = "OnShortTap";

    void Start()
    {
        Gesture.onShortTapE += OnShortTap;
    }

    void OnDestroy()
    {
        Gesture.onShortTapE -= OnShortTap;
    }

    void OnShortTap(Vector2 pos)
    {
        // Stored before the hit test, so m_Pos holds the last tap even when that tap missed this
        // object.
        m_Pos = pos;

        if (RayCast(this.m_Pos) == false)
        {
            return;
        }

        if (string.IsNullOrEmpty(this.m_FunctionName))
        {
            m_FunctionName = "OnShortTap";
        }

        if (m_Target == null)
        {
            // An unset target falls back to this object, so the message goes to its own
            // components.
            m_Target = base.gameObject;
        }

        this.m_Target.SendMessage(m_FunctionName, this, SendMessageOptions.DontRequireReceiver);
    }

    private bool RayCast(Vector2 pos)
    {
        var ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(pos);
        // The mask keeps only layers that are both drawn by the UI camera and accepted as event
        // receivers.
        var mask = (Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask.value);
        var distance = (Singleton<UIManager>.I.UICamera.rangeDistance > 0f) ?
                             Singleton<UIManager>.I.UICamera.rangeDistance :
                             Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane;

        RaycastHit hitInfo;

        if (Physics.Raycast(ray, out hitInfo, distance, mask) == false)
        {
            return false;
        }

        return (hitInfo.collider.gameObject == base.gameObject) ? true : false;
    }
}
