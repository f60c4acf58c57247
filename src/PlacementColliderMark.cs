/*
 * Sizes a minimap mark from a box, sphere or capsule collider, then each frame draws it one depth
 * above the map texture at its object's position.
 */
using UnityEngine;

public class PlacementColliderMark : MiniMapCursorBase {
  public GameObject owner;
  private float defaultSize = 16.0f;

  public bool SetupBox(BoxCollider c) {
    owner = c.gameObject;
    // The box footprint uses the X and Z sizes at half scale, so a size of 4 gives a width of 32.
    spr.width = (int)(c.size.x * defaultSize * 0.5f);
    spr.height = (int)(c.size.z * defaultSize * 0.5f);
    return true;
  }

  public bool SetupSphere(SphereCollider c) {
    owner = c.gameObject;
    spr.spriteName = "pl_circle";
    spr.width = spr.height = (int)(c.radius * defaultSize);
    return true;
  }

  public bool SetupCapsule(CapsuleCollider c) {
    owner = c.gameObject;
    spr.spriteName = "pl_circle";
    spr.width = spr.height = (int)(c.radius * defaultSize);
    return true;
  }

	void Update () {
    spr.depth =  parentMap.tex.depth+ 1;
    UpdatePosture(owner);
  }
}
