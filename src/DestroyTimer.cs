/*
 * Destroys its own GameObject `time` seconds after Start runs.
 */
using UnityEngine;

/// <summary>
/// 指定時間後に勝手に消える
/// </summary>
public class DestroyTimer : MonoBehaviour
{
	public float time;

    private void Start()
    {
        Destroy(gameObject, time);
    }
}
