/*
 * Reads quest rows from a comma-separated text resource into the static LocalDatas list, which
 * Load clears first. After the three header lines, each row becomes one Data, a QuestModel.Param
 * extended with area, stage list, map position and icon fields. Each cell is matched to the header
 * key at the same index. Rows are appended in file order, with no check for repeated quest ids.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class QuestTable {

	public class Data : QuestModel.Param {
		public int areaId;
		//stage 0~5の中身に応じて配列にしたほうが使いやすい
		public List<int> stages = new List<int>();
		public int posX;
		public int posY;

		public int iconPosX;
		public int iconPosY;
		public string iconName = string.Empty;

	}

	public static List<Data> LocalDatas = new List<Data>();

	public static void Load(string path) {
		LocalDatas.Clear();
		var asset = Resources.Load(path) as TextAsset;
		if(asset == null) { 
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
			List<string> keyList = new List<string>();
			for(int i = 0; i < keys.Length; ++i){
				keyList.Add(keys[i]);
			}

			while((line = reader.ReadLine()) != null) {
				line = line.Replace(" ", string.Empty).Replace("\\n", "\n");
				string[] dataS = line.Split(new char[]{','});
				// An empty line passes this check as one empty cell, and it still adds a Data
				// holding only defaults.
				if(dataS[0].Contains("#"))
					continue;
				
				var data = new Data ();
				for(int i = 0; i < dataS.Length; ++i){
					var element = dataS[i];
					if(string.IsNullOrEmpty(dataS[i]))
						continue;
					
					// Stage ids are appended in column order, and empty cells are skipped above,
					// so the list compacts. For example, stageId0=101, stageId1 empty and
					// stageId2=103 gives stages [101, 103], so a list index need not equal the
					// column number.
					switch(keyList[i]){
						// 追加フィールド
					case "stageId0": data.stages.Add(int.Parse(dataS[i])); break;
					case "stageId1": data.stages.Add(int.Parse(dataS[i])); break;
					case "stageId2": data.stages.Add(int.Parse(dataS[i])); break;
					case "stageId3": data.stages.Add(int.Parse(dataS[i])); break;
					case "stageId4": data.stages.Add(int.Parse(dataS[i])); break;
					case "questId":		data.questId = int.Parse(element);	break;
					case "area":		data.areaId = int.Parse(element);	break;
					case "name": 		data.name = element;		break;
					case "requiredStamina":		data.requiredStamina = int.Parse(element);	break;

					// 汎用フィールド
					case "mission0": break;
					case "missionValue0": break;
					case "rewardId0": break;
					case "rewardNum0": break;
					case "mission1": break;
					case "missionValue1": break;
					case "rewardId1": break;
					case "rewardNum1": break;
					case "mission2": break;
					case "missionValue2": break;
					case "rewardId2": break;
					case "rewardNum2": break;
					case "appear": break;
					case "card": break;
					case "cardNum": break;
					case "crystal": break;
					case "teamExp": break;
					
					// Columns listed with a bare break are read past without storing anything, the
					// same as unknown column names.
					case "msgAfter": break;
					case "bgm": break;
					case "posX": data.posX = int.Parse(element); break;
					case "posY": data.posY = int.Parse(element); break;

					case "iconPosX": data.iconPosX = int.Parse (element); break;
					case "iconPosY": data.iconPosY = int.Parse (element); break;
					// The header column iconPosName feeds the iconName field, not a field named
					// after the column.
					case "iconPosName": data.iconName = element; break;
					}
				}

				LocalDatas.Add(data);
			}
		}
	}
}
