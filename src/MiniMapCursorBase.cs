/*
 * Draws a sprite on a minimap that mirrors a scene object. Subclasses call UpdatePosture each
 * frame: it turns the sprite to the object's yaw, offset by the map's sampling rotation. It then
 * places the sprite at the object's offset from the map's target position, scaled from field to
 * map size and zoomed.
 */
using UnityEngine;

public class MiniMapCursorBase : MonoBehaviour {
  
  public MiniMap parentMap;
  protected UISprite spr;

  public MiniMap ParentMap { get { return parentMap; } set { parentMap = value; } }

  void Awake() {
    spr = GetComponent<UISprite>();
  }

  protected void UpdatePosture(GameObject parent) {
    float r = parent.transform.rotation.eulerAngles.y;
    spr.cachedTransform.rotation = Quaternion.Euler(0, 0, -r + parentMap.samplingRotation);

    Vector3 diff = parent.transform.position - parentMap.targetPosition;
    Vector3 dd = new Vector3(diff.x, diff.z, 0);
    Vector2 mapSize = parentMap.GetSize();
    float tmpx = dd.x * mapSize.x / parentMap.fieldSize.x * parentMap.zoom;
    float tmpy = dd.y * mapSize.y / parentMap.fieldSize.y * parentMap.zoom;
    dd.x = tmpx;
    dd.y = tmpy;

    dd = Quaternion.Euler(0, 0, parentMap.samplingRotation) * dd;

    // Keeps the cursor within 40% of the map width from the centre, so a 200-wide map gives a
    // radius of 80.
    float maxDistance = mapSize.x * 0.5f * 0.8f;
    if(dd.sqrMagnitude > maxDistance * maxDistance) {
      dd = dd.normalized * maxDistance;
    }
    spr.cachedTransform.localPosition = new Vector3(Mathf.Clamp(dd.x, -maxDistance, maxDistance), Mathf.Clamp(dd.y, -maxDistance, maxDistance), -0.1f);
  }
}
