/*
 * A dropped item lying on the stage (StageObject.DropItem): the player's character picks it up by
 * walking to it, and whatever is still lying there is collected when the stage is cleared or left
 * (StageManager.dropItems). Picking up hands m_Item to InGameManager.CatchItem once and removes
 * the drop.
 */
using UnityEngine;

public class DropItem : MonoBehaviour
{
	/// <summary>How close (flat distance) the player's character must come to pick it up.</summary>
	private const float PickUpRadius = 1.0f;

	public Item m_Item;
	/// <summary>The model shown for the drop.</summary>
	public GameObject model;

	private bool isGot = false;

	private void Update()
	{
		if (isGot || !Singleton<CharacterManager>.IsValid())
		{
			return;
		}
		Character chara = Singleton<CharacterManager>.I.myChara;
		if (chara == null || chara.IsDead())
		{
			return;
		}
		Vector3 v = chara.myTransform.position - transform.position;
		v.y = 0f;
		if (v.sqrMagnitude > PickUpRadius * PickUpRadius)
		{
			return;
		}
		if (Singleton<StageManager>.IsValid())
		{
			Singleton<StageManager>.I.dropItems.Remove(this);
		}
		ItemGet();
	}

	/// <summary>
	/// Gives the item to the quest's result (or its effect to the player) and removes the drop.
	/// Leaves StageManager.dropItems alone: the stage states call this while walking that list.
	/// </summary>
	public void ItemGet()
	{
		if (isGot)
		{
			return;
		}
		isGot = true;
		if (m_Item != null && Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.CatchItem(m_Item);
		}
		Destroy(gameObject);
	}
}
