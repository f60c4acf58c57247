/*
 * Loads per-brigade-level build allowances from a comma-separated text resource into Datas, keyed
 * by brigadeLv. It uses the same three-line header layout and index-matched column keys as the
 * other tables.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class BuildableTable {

	public class Data{
		public int brigadeLv;
		public int buildId;
		public int buildLv;
		public int buildNum;
	}
	public Dictionary<int, Data> Datas = new Dictionary<int, Data>();
	private List<string> keys = new List<string>();
	
	public void Load(string path){
		Datas.Clear();
		keys.Clear();
		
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
				
				// Only the _0 building columns are read, and any other numbered building columns
				// fall through the switch. Each level therefore holds a single building id, level
				// and count.
				for(int i = 0; i < dataS.Length; ++i){
					switch(this.keys[i]){
					case "brigadeLv":	dataTmp.brigadeLv = int.Parse(dataS[i]);	break;
					case "buildId_0":		dataTmp.buildId = int.Parse(dataS[i]);		break;
					case "buildLv_0":		dataTmp.buildLv = int.Parse(dataS[i]);		break;
					case "buildNum_0":		dataTmp.buildNum = int.Parse(dataS[i]);		break;
					}
				}
				// A repeated level is logged and dropped, so the first row for that level is kept.
				try{
					Datas.Add(dataTmp.brigadeLv, dataTmp);
				}catch(System.ArgumentException){
					Debug.LogError("BuildableTable Key = " + dataTmp.brigadeLv + " already exists.");
				}
			}
		}
	}
}
