/*
 * Routes clicks from the single-draw and ten-draw buttons to a listener as a Type plus this item,
 * stores a draw setting for each button, and reports the item's height from its background sprite.
 */
using System;
using UnityEngine;

public class UI_GachaItemCharaCrystal10 : MonoBehaviour
{
	public GachaMaster m_GachaMaster1 { get; set; }

	public GachaMaster m_GachaMaster10 { get; set; }

	/// <summary>
	/// Matches the clicked object's exact name; any other name, or no listener set, does nothing.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		if (name != null) {
			if (name == "Button Play 1") {
				if (this.m_OnButton != null) {
					this.m_OnButton(UI_GachaItemCharaCrystal10.Type.Play1, this);
				}
			}
			else if (name == "Button Play 10") {
				if (this.m_OnButton != null) {
					this.m_OnButton(UI_GachaItemCharaCrystal10.Type.Play10, this);
				}
			}
		}
	}

	/// <summary>
	/// Uses the background sprite's height.
	/// </summary>
	public int Height
	{
		get
		{
			return this.m_SpriteBG.height;
		}
	}

	[SerializeField]
	private UISprite m_SpriteBG;

	public Action<UI_GachaItemCharaCrystal10.Type, UI_GachaItemCharaCrystal10> m_OnButton;

	public enum Type
	{
		Play1,
		Play10
	}
}
