// Stand-in for the InputTouches touch-gesture plug-in (Gesture with its static events and handler
// delegates, Tap, SwipeInfo, DragInfo, PinchInfo). There is no touch screen: nothing fires by
// itself; the host raises a touch with the Gesture.Raise... calls, which fire the events.
using UnityEngine;

public class Tap
{
	public Vector2 pos;
}

public class SwipeInfo
{
	public Vector2 startPoint;
	public Vector2 endPoint;
	public float angle;
	public int index;
}

public class DragInfo
{
	public Vector2 pos;
	public Vector2 delta;
	public int index;
}

public class PinchInfo
{
	public float magnitude;
}

public class Gesture : MonoBehaviour
{
	public delegate void TouchHandler(Vector2 pos);
	public delegate void TouchDownHandler(Vector2 pos);
	public delegate void TouchUpHandler(Vector2 pos);
	public delegate void ShortTapHandler(Vector2 pos);
	public delegate void LongTapHandler(Tap tap);
	public delegate void SwipeHandler(SwipeInfo sw);
	public delegate void DraggingHandler(DragInfo dragInfo);
	public delegate void PinchHandler(PinchInfo pinchInfo);

	public static event TouchHandler onTouchE;
	public static event TouchDownHandler onTouchDownE;
	public static event TouchUpHandler onTouchUpE;
	public static event ShortTapHandler onShortTapE;
	public static event LongTapHandler onLongTapE;
	public static event SwipeHandler onSwipeStartE;
	public static event SwipeHandler onSwipingE;
	public static event SwipeHandler onSwipeEndE;
	public static event SwipeHandler onSwipeE;
	public static event DraggingHandler onDraggingStartE;
	public static event DraggingHandler onDraggingE;
	public static event DraggingHandler onDraggingEndE;
	public static event PinchHandler onPinchE;

	// Host hooks: raise one gesture.
	public static void RaiseTouch(Vector2 pos) { if (onTouchE != null) onTouchE(pos); }
	public static void RaiseTouchDown(Vector2 pos) { if (onTouchDownE != null) onTouchDownE(pos); }
	public static void RaiseTouchUp(Vector2 pos) { if (onTouchUpE != null) onTouchUpE(pos); }
	public static void RaiseShortTap(Vector2 pos) { if (onShortTapE != null) onShortTapE(pos); }
}
