/*
 * Keeps monster parameters in the static Datas dictionary keyed by monster id. It is filled either
 * by Setup from a QuestGenerateModel.Param or by Load from a comma-separated text resource. Both
 * start by clearing Datas, so the later call replaces the earlier one's contents. Setup copies
 * every field, including knock-back, status values, model id and height. Load reads only the id,
 * name, block values and the range, angle and speed columns, leaving the rest at zero.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public static class MonsterTable {
				
	public class Data {
		public int monsterId;
		public string monsterName;
		public int fireBlock;
		public int waterBlock;
		public int thunderBlock;
		public int slashBlock;
		public int beatBlock;
		public int stabBlock;
		public int magicBlock;
		public float sensorRadius;
		public float sensorAngle;
		public float speed;
		public float height;

		public int knockBack1;
		public int knockBack2;
		public int knockBack3;

		public int faint;
		public int flame;
		public int slow;
		public int shock;
		public int poison;
		public int dark;
		public int freeze;

		public int modelId;
	}

	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();

	private static List<string> keys = new List<string>();

	public static void Setup(QuestGenerateModel.Param quest) {
		Datas.Clear ();

		foreach (QuestGenerateModel.Monster m in quest.monsters) {
			Data data = new Data ();
			data.monsterId = m.id;
			data.monsterName = m.name; 
			data.fireBlock = m.fireBlock;
			data.waterBlock = m.waterBlock; 
			data.thunderBlock = m.thunderBlock; 
			data.slashBlock = m.slashBlock; 
			data.beatBlock = m.beatBlock; 
			data.stabBlock = m.stabBlock; 
			data.magicBlock = m.magicBlock; 
			// The quest model's range and angle feed the sensor fields, and Load maps the columns
			// of the same names in the same way.
			data.sensorRadius = m.range; 
			data.sensorAngle = m.angle;
			data.speed = m.speed;

			data.knockBack1 = m.knockBack1; 
			data.knockBack2 = m.knockBack2; 
			data.knockBack3 = m.knockBack3; 

			data.faint = m.faint;
			data.flame = m.flame; 
			data.slow = m.slow;
			data.poison = m.poison;
			data.dark = m.dark;
			data.freeze = m.freeze; 
			data.shock = m.shock; 


			data.modelId = m.modelId;
			data.height = m.height;

			// Dictionary.Add throws ArgumentException on a repeated monster id here, whereas Load
			// logs the duplicate and skips it.
			Datas.Add(data.monsterId, data);
		}
	}

	public static void Load(string path) {
		Datas.Clear();

		var asset = Resources.Load(path) as TextAsset;
		if(asset == null){
			Debug.LogError(path + " is not found.");
			return ;
		}
			
		using (StringReader reader = new StringReader (asset.text)) {
			string line = reader.ReadLine();

			// ダミー
			line = reader.ReadLine();

			// サーバーに存在があるか、僕らで使うKey
			line = reader.ReadLine();
			string[] keys = line.Split(new char[]{','});
			// The header keys are reset here rather than at the top of Load, so a missing resource
			// leaves the previous keys in place.
			MonsterTable.keys.Clear();
			for(int i = 0; i < keys.Length; ++i){
				MonsterTable.keys.Add(keys[i]);
			}

			while((line = reader.ReadLine()) != null) {
				line = line.Replace(" ", string.Empty);
				string[] dataS = line.Split(new char[]{','});
				Data  dataTmp = new Data ();

				// Blank lines and rows whose first cell contains '#' are skipped before any
				// parsing.
				if(line.Length == 0 || dataS[0].Contains("#"))
					continue;

				for(int i = 0; i < dataS.Length; ++i){
					switch(MonsterTable.keys[i]){
					case "monsterId":	dataTmp.monsterId	 	= int.Parse(dataS[i]);		break;
					case "name":		dataTmp.monsterName 	= dataS[i];					break;
						
					case "fireBlock":	dataTmp.fireBlock		= int.Parse(dataS[i]); 		break;
					case "waterBlock":  dataTmp.waterBlock 		= int.Parse(dataS[i]); 		break;
					case "thunderBlock": dataTmp.thunderBlock 	= int.Parse(dataS[i]); 		break;
					case "slashBlock": 	dataTmp.slashBlock 		= int.Parse(dataS[i]); 		break;
					case "beatBlock": 	dataTmp.beatBlock 		= int.Parse(dataS[i]); 		break;
					case "stabBlock": 	dataTmp.stabBlock 		= int.Parse(dataS[i]); 		break;
					case "magicBlock": 	dataTmp.magicBlock 		= int.Parse(dataS[i]); 		break;
						
					// float.Parse uses the current culture, so the decimal separator in these
					// cells must match it.
					case "range":		dataTmp.sensorRadius	= float.Parse(dataS[i]);	break;
					case "angle":		dataTmp.sensorAngle		= float.Parse(dataS[i]);	break;
					case "speed":		dataTmp.speed			= float.Parse(dataS[i]);	break;
					}
				}
				try{
					// The first row for an id is kept, and later duplicates only produce an error
					// log.
					Datas.Add(dataTmp.monsterId, dataTmp);
				}catch(System.ArgumentException){
					Debug.LogError("MonsterTable Key = " + dataTmp.monsterId + " already exists.");
				}
			}
		}
	}
}
