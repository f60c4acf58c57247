/*
 * Holds references to a minimap and its frame, but every handler is empty.
 */
using UnityEngine;

public class MiniMapOnOff : MonoBehaviour {
  public GameObject miniMap;
  public GameObject frame;

  void Start () {
  }
  
	void Update () {
	}

  void OnClick(GameObject obj) {
  }
}
