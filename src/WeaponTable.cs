/*
 * Parses a comma-separated text resource into weapon Data records held in the static Datas, keyed
 * by weaponId and shared by all callers. Load skips two leading lines, reads column names from the
 * third and maps each later row's fields to Data members by name. Rows that are empty or whose
 * first field contains # are skipped, and each call rebuilds the table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class WeaponTable
{
	public class Data
	{
//		0:ソード系
//		1000000:スタッフ系
//		2000000:アーマー系
//		3000000:アクセサリ系
//		10000000:特殊
		public int weaponId;
		public string weaponName;
		public int rarity;
		public int ability;
		public int attack;
		public int defense;
		public int hit;
		public int agi;
		public int rank;
		public int prevId;

		public Refer.WeaponType WeaponType
		{
			// Integer division by 10000: for example, weaponId 1000005 gives 100, and the result
			// is cast directly to Refer.WeaponType.
			get{ return (Refer.WeaponType)( (int)weaponId / 10000 );}
		}

	}

	public static Dictionary<int, WeaponTable.Data> Datas = new Dictionary<int, WeaponTable.Data>();
	static Dictionary< string, int > amm = null;
	static List< string > keys = new List<string>();

	public static void Load(string path)
	{
		Datas.Clear();

		TextAsset text = Resources.Load (path) as TextAsset;
		if(text == null) {

			Debug.LogError( path + " is not found.");
			return;
		}

		StringReader reader = new StringReader (text.text);

		//最初は解説行
		string line;
		line = reader.ReadLine ();
		//解説行2行目はデータ行
		line = reader.ReadLine ();
		//最後の行は改行トークンの空白があるのでスペースをスプリットするのは禁止
		line = reader.ReadLine ();
		// The file needs at least three lines; otherwise line is null here and Split throws.
		string[] wordList = line.Split(',');
		keys.Clear();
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
			for (int i = 0; i < w.Length; ++i) {
				// keys[i] throws if a row has more fields than the header; the column named "id"
				// fills weaponId, and unmatched names are skipped.
				switch(keys[i]) {
				case "id":
					d.weaponId = int.Parse(w[i]);break;
				case "name":
					d.weaponName = w[i];break;
				case "rarity":
					d.rarity = int.Parse(w[i]);break;
				case "atk":
					d.attack = int.Parse(w[i]);break;
				case "def":
					d.defense = int.Parse(w[i]);break;
				case "hit":
					d.hit = int.Parse(w[i]);break;
				case "agi":
					d.agi = int.Parse(w[i]);break;
				case "ability":
					d.ability = int.Parse(w[i]);break;
				case "rank":
					d.rank = int.Parse(w[i]);break;
				case "prevId":
					d.prevId = int.Parse(w[i]);break;
				}
				
			}
			// A repeated id is logged and the earlier row stays.
			try {
				Datas.Add( d.weaponId, d );
			}
			catch( System.ArgumentException ) {
				Debug.LogError( "WeaponTable Key = " + d.weaponId + " already exists." );
			}


		}
		
	}
}
