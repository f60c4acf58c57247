/*
 * Reads area rows from a comma-separated text resource into the static LocalDatas list, which Load
 * empties first. The first three lines are headers, and the third names each column. Every later
 * row becomes one AreaModel.Param, filled by matching each cell to the column name at the same
 * index.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class AreaTable {
	public static List<AreaModel.Param> LocalDatas = new List<AreaModel.Param>();
	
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
			var keyList = keys.ToList();
			while((line = reader.ReadLine()) != null) {
				// Spaces are stripped everywhere, even inside names, and a literal backslash-n
				// sequence becomes a real line break.
				line = line.Replace(" ", string.Empty).Replace("\\n", "\n");
				string[] elements = line.Split(new char[]{','});
				if(elements[0].Contains("#"))
					continue;
				
				var param = new AreaModel.Param();
				for(var i = 0; i < elements.Length; i++){
					string element = elements[i];
					// Empty cells leave the field at its default, so an empty line still adds a
					// Param with only defaults. Column names not listed in the switch are ignored.
					if(string.IsNullOrEmpty(element)) continue;
					switch(keyList[i]){
					case "id": param.areaId = int.Parse(element); break;
					case "name": param.name = element; break;
					case "world": break;
					case "appear": break;
					case "reward": break;
					case "rewardNum": break;
					case "eventIconPosX": param.eventIconPosX = int.Parse(element); break;
					case "eventIconPosY": param.eventIconPosY = int.Parse(element); break;
					case "eventIconName": param.eventIconName = element; break;
					}
				}
				LocalDatas.Add (param);
			}
		}
	}
}
