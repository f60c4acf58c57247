/*
 * Exposes a fixed height set in the inspector.
 */
using UnityEngine;

public class UI_GachaTermsRune : MonoBehaviour
{
    [SerializeField]
    private float m_height;

    public float Height
    {
        get
        {
            return m_height;
        }
    }
}
