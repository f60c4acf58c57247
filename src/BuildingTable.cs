/*
 * Parses a comma-separated text resource into Data records keyed by buildingId and stored in this
 * instance's Datas. Load skips two leading lines, takes column names from the third, then maps
 * each later row's fields to Data members by those names. Empty rows and rows whose first field
 * contains # are skipped. Load must run before Datas is read, and each call rebuilds the table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class BuildingTable
{
	public class Data
	{
		public string name;
		public int buildingId;
		public int category;
		public int shop;
		public int gridX;
		public int gridZ;
		public int move;
		public int keep;
		public int actionMode;
		public int actionParam;
	}

	public Dictionary<int, Data> Datas = new Dictionary<int, Data>();
	List<string> keys = new List<string>();
	static Dictionary< string, int > aml = null;

	public BuildingTable ()
	{
	}

	public void Load (string path)
	{
		// Cleared first, so a missing resource or a row that throws leaves an empty or partial
		// table.
		Datas.Clear ();
		
		TextAsset text = Resources.Load (path) as TextAsset;
		if (text == null) {
			Debug.LogError (path + " is not found.");
			return;
		}
		
		StringReader reader = new StringReader (text.text);
		//最初は解説行
		string line;
		line = reader.ReadLine ();
		//解説行2行目はデータ行
		line = reader.ReadLine ();
		//最後の行は改行トークンの空白があるのでスペースをスプリットするのは禁止
		//名称と実名のキーを取得
		line = reader.ReadLine ();
		// The header line keeps its spaces, so a column name containing a space matches no case
		// below and that column is ignored.
		string[] wordList = line.Split(',');
		keys.Clear ();
		for (int i = 0; i < wordList.Length; i++) {
			keys.Add (wordList [i]);
		}
		while ((line = reader.ReadLine()) != null) {
			
			//スペースを消す
			line = line.Replace (" ", string.Empty);
			//スプリットする
			string[] w = line.Split(',');
			Data d = new Data();

			//コメント行なら飛ばす
			//最低1つの要素がいる
			if (line.Length == 0 || w[0].Contains("#")) {
				continue;
			}
			// Fields are matched to keys by position; unknown names are skipped, absent columns
			// stay 0 or null, and int.Parse throws on a non-numeric value.
			for (int i = 0; i < w.Length; ++i) {
				switch(keys[i]) {
				case "name":
					d.name = w[i];break;
				case "buildingId":
					d.buildingId = int.Parse(w[i]);break;
				case "category":
					d.category = int.Parse(w[i]);break;
				case "shop":
					d.shop = int.Parse(w[i]);break;
				case "gridX":
					d.gridX = int.Parse(w[i]);break;
				case "gridZ":
					d.gridZ = int.Parse(w[i]);break;
				case "move":
					d.move = int.Parse(w[i]);break;
				case "keep":
					d.keep = int.Parse(w[i]);break;
				case "actionMode":
					d.actionMode = int.Parse(w[i]);break;
				case "actionParam":
					d.actionParam = int.Parse(w[i]);break;
				}
				
			}
			// A repeated buildingId is logged and the earlier row stays in the table.
			try {
				Datas.Add( d.buildingId, d );
			}
			catch( System.ArgumentException ) {
				Debug.LogError( "BuildingTable Key = " + d.buildingId + " already exists." );
			}


		}
		
	}
}
