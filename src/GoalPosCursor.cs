/*
 * Places an arrow on a ring inside the minimap that points toward the parent warp, and hides the
 * arrow while the warp is inactive. Both ParentMap and ParentWarp must be set before Update runs.
 */
using UnityEngine;

public class GoalPosCursor : MonoBehaviour
{
	
	private UISprite spr;
	
	public MiniMap parentMap;
	public MiniMap ParentMap
	{
		get{return parentMap;}
		set {parentMap = value;}
	}
	
	private TouchWarpBox parentWarp;
	public TouchWarpBox ParentWarp
	{
		get{return parentWarp;}
		set {parentWarp = value;}
	}

	
	void Start ()
	{
		spr = GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		spr.enabled = parentWarp.gameObject.activeInHierarchy;
		if(!parentWarp.gameObject.activeInHierarchy)
			return;
		// The world x and z offsets become the map's x and y.
		Vector3 targetPos = parentWarp.transform.position - parentMap.targetPosition;
		
		Vector3 pos = new Vector3(targetPos.x, targetPos.z, 0);
		Vector2 mapSize = parentMap.GetSize();
		// The offset is scaled by map size per field unit and by zoom, then turned by the map's
		// sampling rotation.
		pos.x *= mapSize.x / parentMap.fieldSize.x * parentMap.zoom;
		pos.y *= mapSize.y / parentMap.fieldSize.y * parentMap.zoom;
		
		pos = Quaternion.Euler(0, 0, parentMap.samplingRotation) * pos;	
		
		// With a map width of 200, the ring radius is 80.
		float min = mapSize.x * 0.5f * 0.8f;
		// A zero offset leaves the arrow where it was.
		if(pos.sqrMagnitude > 0) {
			pos = pos.normalized * min;
			// Atan2(-x, y) gives zero degrees when the target is straight up.
			spr.cachedTransform.rotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg * Mathf.Atan2(-pos.x, pos.y));
			spr.cachedTransform.localPosition = new Vector3(Mathf.Clamp(pos.x, -min, min), Mathf.Clamp(pos.y, -min, min), -0.1f);
		}
		
		transform.localScale = Vector3.one;
	}
}
