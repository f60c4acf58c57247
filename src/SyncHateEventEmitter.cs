/*
 * Builds a hate synchronisation event from the owner's HateMap and stage object id, or returns
 * null when the owner is not a Character.
 */
using UnityEngine;


public class SyncHateEventEmitter : CoopEventEmitter
{
	protected override Coop_Model_Base CreateCoopEvent()
	{
		var character = owner as Character;
        if(character == null)
	    {
	        return null;
	    }

		return new Coop_Model_Hate
		{
			HateMap = character.HateMap,
			dest_object_id = Singleton<StageManager>.I.GetStageObjectId(character)
		};
	}
}
