/*
 * Turns its object each frame to look at the 3D camera root's position, doing nothing while
 * CameraManager or its root3D is missing.
 */
using UnityEngine;

// 画面から見て手前に表示させる
public class BillBoardRotater : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
        if (Singleton<CameraManager>.IsValid() == false)
        {
            return;
        }

        if (Singleton<CameraManager>.I.root3D == null)
        {
            return;
        }

        transform.LookAt(Singleton<CameraManager>.I.root3D.transform.position);
    }
}
