using UnityEngine;

/// <summary>
/// The effect shown where the screen is touched (UI_Common opens and closes it by its active
/// state): while active it moves to each new touch, where its art (the prefab's children) plays.
/// </summary>
public class UI_TouchEffect : MonoBehaviour
{
	void Update()
	{
		if (!Input.GetMouseButtonDown(0))
		{
			return;
		}
		Vector2 position = Singleton<UIManager>.I.ScreenToUIPos(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
		transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
	}
}
