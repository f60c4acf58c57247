/*
 * Spawn point that places treasure boxes and saves the ID of the box being opened. PopTreasureBox
 * accepts only rarity 0 to 2 and pops placement object rarity+1 at this point's transform; for
 * example, rarity 2 uses 3. It hands the result its treasure ID and in-game data, and returns null
 * for a bad rarity or a failed pop.
 */
using UnityEngine;

public class TreasureBoxSpawnPoint : StageEvent {

	[System.Serializable]
	public class SaveData : StageEvent.SaveData {
		//開封中の宝箱ID
		public int treasureId = -1;
	}


	/// <summary>
	/// 開封中の宝箱ID
	/// </summary>
	public int treasureId = -1;

	public TreasureBoxSpawnPoint.SaveData CreateSaveData() {
		TreasureBoxSpawnPoint.SaveData data = new TreasureBoxSpawnPoint.SaveData();
		data.SetParam (this);
		data.treasureId = this.treasureId;
		return data;
	}

	public TreasureBox PopTreasureBox( InGameManager.TreasureBox data )
	{
		TreasureBox ret = null;
		if( data.data.rarity < 0 || 2 < data.data.rarity) return null;

		ret = (TreasureBox)Singleton<StageManager>.I.PopPlacementObject(data.data.rarity+1, this.myTransform.position, this.myTransform.rotation, this.myTransform.localScale, EventID);
		if( ret == null ) return null;
		ret.treasureId = this.treasureId;
		ret.inGameTreasureBox = data;

		return ret;
	}
}
