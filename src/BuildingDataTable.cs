/*
 * Loads per-level building stats from a comma-separated text resource into Datas, keyed by the lv
 * column. Load reads the three header lines and keeps the third as column keys in the keys field.
 * It then hands each data row to LoadData, which fills one Data by matching each cell to the key
 * at the same index. Item rewards are read from up to five card/num column pairs into the items
 * list.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class BuildingDataTable {
	
	public class Data{
		public int level;
		public string modelId;
		public int gold;
		public int ether;
		public int time;
		public int exp;
		public int costUp;
		public int staminaUp;
		public int skillGaugeUp;
		public int weaponUp;
		public int hpUp;
		public int atkUp;
		public int defUp;
		public int hitUp;
		public int agiUp;
		public int getGold;
		public int getGoldMax;
		public int maxGold;
		public List<ItemData> items = new List<ItemData>();
	}
	
	public class ItemData {
		public int itemId;
		public int itemNum;
	}
	
	/// <summary>
	/// Holds the column names from the header, indexed the same way as the cells of each row.
	/// LoadData relies on Load having filled it first.
	/// </summary>
	protected List<string> keys = new List<string>();
	public Dictionary<int, Data> Datas = new Dictionary<int, Data>();
	
	public void Load(string path) {
		Datas.Clear();
		keys.Clear ();
		
		var asset = Resources.Load (path) as TextAsset;
		
		if(null == asset){
			Debug.LogError(path + " is not found.");
			return ;
		}
		
		using(StringReader reader = new StringReader (asset.text)) {
			string line = reader.ReadLine();
			
			// ダミー
			line = reader.ReadLine();
			
			// サーバーに存在があるか、僕らで使うKey
			line = reader.ReadLine();
			string[] keys = line.Split(new char[]{','});
			for(int i = 0; i < keys.Length; ++i){
				this.keys.Add(keys[i]);
			}
			
			while((line = reader.ReadLine()) != null) {
				line = line.Replace(" ", string.Empty);
				string[] dataS = line.Split(new char[]{','});
				Data  dataTmp = new Data ();
				if(line.Length == 0 || dataS[0].Contains("#"))
					continue;
				
				LoadData (dataTmp, dataS);
				try{
					// A repeated level is logged and dropped, so the first row for that level is
					// kept.
					Datas.Add(dataTmp.level, dataTmp);
				}catch(System.ArgumentException){
					Debug.LogError("BuildingDataTable Key = " + dataTmp.level + " already exists.");
				}
			}
		}
	}

	/// <summary>
	/// Matching is exact and case-sensitive, so the header must read weaponUP and DefUp for those
	/// fields. Every stat cell must hold an integer, because int.Parse throws on empty text.
	/// </summary>
	private void LoadData(Data value, string[] lineElements){
		// One ItemData is built across a card/num pair and is added only when the num cell is
		// filled. For example, card_0=5 and num_0=2 adds item 5 with count 2 and then starts a
		// fresh ItemData.
		ItemData itemData = new ItemData ();
		for(int i = 0; i < lineElements.Length; ++i){
			switch(keys[i]) {
			case "lv": 			value.level 			= int.Parse (lineElements[i]);	break;
			case "model": 		value.modelId			= lineElements[i];				break;
			case "gold": 		value.gold 				= int.Parse (lineElements[i]);	break;
			case "ether": 		value.ether 			= int.Parse (lineElements[i]);	break;
			case "time": 		value.time 				= int.Parse (lineElements[i]);	break;
			case "exp": 		value.exp 				= int.Parse (lineElements[i]);	break;
			case "costUp": 		value.costUp 			= int.Parse (lineElements[i]);	break;
			case "staminaUp": 	value.staminaUp 		= int.Parse (lineElements[i]);	break;
			case "skillGaugeUp": value.skillGaugeUp 	= int.Parse (lineElements[i]);	break;
			case "weaponUP": 	value.weaponUp 			= int.Parse (lineElements[i]);	break;
			case "hpUp": 		value.hpUp 				= int.Parse (lineElements[i]);	break;
			case "atkUp": 		value.atkUp 			= int.Parse (lineElements[i]);	break;
			case "DefUp": 		value.defUp 			= int.Parse (lineElements[i]);	break;
			case "hitUp": 		value.hitUp 			= int.Parse (lineElements[i]);	break;
			case "agiUp": 		value.agiUp 			= int.Parse (lineElements[i]);	break;
			case "getGold":		value.getGold 			= int.Parse (lineElements[i]); 	break;
			case "getGoldMax":	value.getGoldMax 		= int.Parse (lineElements[i]);	break;
			case "maxGold": 	value.maxGold 			= int.Parse (lineElements[i]);	break;
				
			case "card_0": if(lineElements[i] != string.Empty)	// アイテム
				itemData.itemId = int.Parse(lineElements[i]);
				break;			  
			// If card_N is empty but num_N is filled, the item is added with itemId 0. If card_N
			// is filled but num_N is empty, the id carries into the next pair. For example,
			// card_0=5, num_0 empty, card_1 empty and num_1=3 adds item 5 with count 3.
			case "num_0": if(lineElements[i] != string.Empty){
					itemData.itemNum = int.Parse(lineElements[i]);
					value.items.Add(itemData);
					itemData = new ItemData ();
				}
				break;
			case "card_1": if(lineElements[i] != string.Empty)	// アイテム
				itemData.itemId = int.Parse(lineElements[i]);
				break;			  
			case "num_1": if(lineElements[i] != string.Empty){
					itemData.itemNum = int.Parse(lineElements[i]);
					value.items.Add(itemData);
					itemData = new ItemData ();
				}
				break;
			case "card_2": if(lineElements[i] != string.Empty)	// アイテム
				itemData.itemId = int.Parse(lineElements[i]);
				break;			  
			case "num_2": if(lineElements[i] != string.Empty){
					itemData.itemNum = int.Parse(lineElements[i]);
					value.items.Add(itemData);
					itemData = new ItemData ();
				}
				break;
			case "card_3": if(lineElements[i] != string.Empty)	// アイテム
				itemData.itemId = int.Parse(lineElements[i]);
				break;			  
			case "num_3": if(lineElements[i] != string.Empty){
					itemData.itemNum = int.Parse(lineElements[i]);
					value.items.Add(itemData);
					itemData = new ItemData ();
				}
				break;
			case "card_4": if(lineElements[i] != string.Empty)	// アイテム
				itemData.itemId = int.Parse(lineElements[i]);
				break;			  
			case "num_4": if(lineElements[i] != string.Empty){
					itemData.itemNum = int.Parse(lineElements[i]);
					value.items.Add(itemData);
					itemData = new ItemData ();
				}
				break;
			}
		}
	}
}
