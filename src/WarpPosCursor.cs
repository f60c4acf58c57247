/*
 * Shows an edge marker in the radar UI for a TouchWarpBox that is off screen. Start reparents it
 * and adds a pulsing colour tween. Each Update projects the box to screen space and hides the
 * sprite when the box is within the margin. Otherwise it clamps the sprite to the margin and turns
 * it toward the box's forward direction. ParentWarp must be set before Update runs.
 */
using UnityEngine;

public class WarpPosCursor : MonoBehaviour {

    TouchWarpBox parentWarp;
    UISprite spr;
    float maxSize;

    public TouchWarpBox ParentWarp
    {
        get { return parentWarp; }
        set { parentWarp = value; }
    }

    void Start()
    {
        spr = GetComponent<UISprite>();

        transform.parent =  Singleton<InGameManager>.I.InGameUI.radarRoot.transform;
        transform.localScale = Vector3.one;

        // Half the larger sprite side is used as the margin, so the whole clamped sprite stays on
        // screen.
        maxSize = Mathf.Max(spr.width, spr.height) * 0.5f;

        TweenColor tw = gameObject.AddComponent<TweenColor>();
        tw.from = Color.cyan;
        tw.to = new Color(tw.from.r, tw.from.g, tw.from.b,0);
        tw.duration = 0.5f;
        tw.style = UITweener.Style.PingPong;
    }

    void Update()
    {
        Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parentWarp.transform.position);
        // Because && binds tighter than ||, the marker also hides whenever the box is behind the
        // camera (negative z).
        if(0 + maxSize < pos.x && pos.x < Screen.width - maxSize && 0 + maxSize < pos.y && pos.y < Screen.height - maxSize || pos.z < 0) {
            spr.enabled = false;
        }
        else
        {
            pos.z = 0;
            Vector3 pos2 = pos;
            if(Screen.width - maxSize < pos2.x) pos2.x = Screen.width - maxSize;
            else
                if(pos2.x < 0 + maxSize) pos2.x = 0 + maxSize;

            if(pos2.y < 0 + maxSize) pos2.y = 0 + maxSize;
            else
                if(Screen.height - maxSize < pos2.y) pos2.y = Screen.height - maxSize;

            if(Singleton<CameraManager>.I.root2D != null)
            {
                spr.transform.position = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(pos2);

                Vector3 another = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parentWarp.transform.position + parentWarp.transform.forward);
                another.z = 0;
                Vector3 addPos = another - pos;

                spr.enabled = true;
                spr.transform.rotation = Quaternion.Euler(0, 0, 180 / Mathf.PI * Mathf.Atan2(-addPos.x, addPos.y));
            }
        }
    }

    void LateUpdate(){
       
    }

}
