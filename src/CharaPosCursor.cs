/*
 * A minimap cursor that follows one character. It is hidden while the character is inactive in the
 * hierarchy. Otherwise it draws two depth levels above the map texture, takes its pose from
 * UpdatePosture, and is full size for a user-controlled character and half size for any other.
 * ParentCharacter must be set before the first Update.
 */
using UnityEngine;

public class CharaPosCursor : MiniMapCursorBase
{
	//===============================================
	/// <summary>
	///  親Characterの操作。自分自身はこいつについていく
	/// </summary>
	private Character parentCharacter;
	public Character ParentCharacter
	{
		get { return parentCharacter; }
		set { parentCharacter = value; }
	}
	//===============================================

	// Update is called once per frame
	void Update ()
	{
		spr.enabled = parentCharacter.gameObject.activeInHierarchy;
		if (!parentCharacter.gameObject.activeInHierarchy)
		{ return; }

		spr.depth   = parentMap.tex.depth + 2;
		UpdatePosture(parentCharacter.gameObject);

		if(parentCharacter.controller != null && parentCharacter.controller.IsUser())
		{
			transform.localScale = Vector3.one;
		}
		else
		{
			transform.localScale = Vector3.one * 0.5f;
		}
	}

}
