/*
 * Component with empty Start and Update methods and no fields.
 */
using UnityEngine;

public class UI_Hint : MonoBehaviour {




	void Start () {
	
	}
	
	void Update () {
	
	}

}
