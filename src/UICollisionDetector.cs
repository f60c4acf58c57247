/*
 * Relays this object's trigger enter and exit callbacks to another object under the same message
 * names, passing the collider through; nothing is sent when no target is set.
 */
using UnityEngine;

public class UICollisionDetector : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Target;

    private void OnTriggerEnter(Collider col)
    {
        if (m_Target != null)
        {
            m_Target.SendMessage("OnTriggerEnter", col, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (m_Target != null)
        {
            m_Target.SendMessage("OnTriggerExit", col, SendMessageOptions.DontRequireReceiver);
        }
    }
}
