/*
 * Holds attack definitions in the static Datas dictionary, keyed by attack id, and each attack
 * carries an ordered list of per-hit HitData. Load builds them from a comma-separated text
 * resource in which several rows may share one attack id and each row fills one hit slot. Setup
 * instead rebuilds them from a QuestGenerateModel.Param. Both clear Datas first, so whichever ran
 * last decides the contents.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class AttackTable {

	// 攻撃情報
	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();
	// 列キーリスト
	private static List<string> keys = new List<string>();
	//--------------------------------------------

	// 本質ヒットデータ
	public class HitData {
		public int attackId;
		public int orderId;           
		public int knockBack;         
		public int knockBackSpeed;    
		public int faint;             
		public int stat;
		public int statGain;
		public int statVal1;
		public int statVal2;
		public int value;             
		public int num0;              
		public int num1;              
		public int target;            
		public int effect;            
		public int type;              
		public string placementObjectId; 
		public int elem;              
		public int elemAtk;           
		/// <summary>
		/// These are the defaults for a padded hit slot: both ids are -1 and every other numeric
		/// value is zero.
		/// </summary>
		public HitData(){
			attackId = 		-1;
			orderId = 		-1;
			knockBack =		0;
			knockBackSpeed = 0;
			faint = 		0;
			stat = 			0;
			statGain = 		0;
			statVal1 = 		0;
			statVal2 = 		0;
			value = 		0;
			num0 = 			0;
			num1 = 			0;
			target = 		0;
			effect = 		0;
			type = 			0;
			placementObjectId = String.Empty;
			elem = 			0;
			elemAtk = 		0;
		}
		/// <summary>
		/// Copies the hit info field by field. attackId is not set here and stays 0 until the
		/// caller assigns it, as Setup does.
		/// </summary>
		public HitData(QuestGenerateModel.Attack.HitInfo hi){
			orderId = 		hi.orderId;             
			knockBack = 	hi.knockBack;           
			knockBackSpeed = hi.knockBackSpeed;     
			faint =			hi.faint;               
			stat = 			hi.stat;                
			statGain = 		hi.statGain;            
			statVal1 = 		hi.statVal1;            
			statVal2 = 		hi.statVal2;            
			value = 		hi.val;                 
			num0 = 			hi.num0;                
			num1 = 			hi.num1;                
			target = 		hi.target;              
			effect = 		hi.effect;              
			type =			hi.type;                
			placementObjectId = hi.placementObjectId; 
			elem = 			hi.elem;                
			elemAtk = 		hi.elemAtk;             
		}

		#region プロパティ
		/// <summary>
		/// True only when effect equals 15; IsBlast and IsUpper test 8 and 9 in the same way.
		/// </summary>
		public bool IsKnockBack {
			get {return effect == 15;}
		}
		public bool IsBlast {
			get {return effect == 8;}
		}
		public bool IsUpper {
			get{return effect == 9;}
		}
		#endregion
	}
	//--------------------------------------------

	// 攻撃Data情報
	public class Data {
		public int attackId;
		public string attackName;
		public string actionId;
		public List<HitData> hitDatas = new List<HitData>();
	}
	//--------------------------------------------

	public static void Load(string path) {
		Datas.Clear();
		AttackTable.keys.Clear();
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
			for(int i = 0; i < keys.Length; ++i){
				AttackTable.keys.Add(keys[i]);
			}
			
			while((line = reader.ReadLine()) != null) {
				line = line.Replace(" ", string.Empty);
				string[] dataS = line.Split(new char[]{','});
				Data dataTmp = null;
				if(dataS[0].Contains("#"))
					continue;
				
				int orderNo = -1;
				for(int i = 0; i < dataS.Length; ++i){
					if(i >= AttackTable.keys.Count)
						break;
					
					switch(AttackTable.keys[i]){
					// A row with an existing atkId reuses that Data, so hits spread over several
					// rows merge into one attack. An unparsable id makes a throwaway Data and
					// moves i past the end, so the rest of the row is skipped.
					case "atkId":
					{	int tmp;
						if(int.TryParse(dataS[i],out tmp)){
							if(Datas.ContainsKey(tmp)){
								dataTmp = Datas[tmp];
							}else{
								dataTmp = new Data();
								dataTmp.attackId = tmp;
								Datas.Add(tmp, dataTmp);
							}
						}else{
							dataTmp = new Data();
							dataTmp.attackId = -1;
							i = dataS .Length;
						}
						break;}
					case "name":	dataTmp.attackName = dataS[i];			break;
					case "actId":	dataTmp.actionId = dataS[i];			break;
					// Pads hitDatas with default slots up to orderNo. For example, orderNo 2 on an
					// empty list adds three entries, and the later columns of the row write into
					// slot 2. Columns such as val must therefore come after orderNo in the header.
					case "orderNo":	orderNo = int.Parse(dataS[i]);	
						while(dataTmp.hitDatas.Count < orderNo+1){
							dataTmp.hitDatas.Add(new HitData());
						}								break;
					case "val":		dataTmp.hitDatas[orderNo].value = int.Parse(dataS[i]);		break;
					case "num0":	dataTmp.hitDatas[orderNo].num0 = int.Parse(dataS[i]);		break;
					case "num1":	dataTmp.hitDatas[orderNo].num1 = int.Parse(dataS[i]);		break;
					case "element":	dataTmp.hitDatas[orderNo].elem = int.Parse(dataS[i]);		break;
					case "target":	dataTmp.hitDatas[orderNo].target = int.Parse(dataS[i]);		break;
					case "effect":
						int eff = 0;
						// Unlike the other numeric columns, a non-integer effect cell is tolerated
						// and leaves the slot's previous value.
						if(int.TryParse(dataS[i],out eff)){
							dataTmp.hitDatas[orderNo].effect = eff;
						}
						break;
					case "type":	dataTmp.hitDatas[orderNo].type = int.Parse(dataS[i]);		break;
					}
				}
				// Valid rows were already stored in Datas when their atkId cell was read, so no
				// add is needed at this point.
				if(dataTmp.attackId == -1){
					continue;
				}
			}
		}
	}

	public static void Setup(QuestGenerateModel.Param quest) {
		Datas.Clear ();

		foreach (QuestGenerateModel.Attack atk in quest.attacks) {
			Data data = new Data ();

			data.attackId = atk.atkId;
			data.attackName = atk.name;
			data.actionId = atk.actId;

			foreach(QuestGenerateModel.Attack.HitInfo hi in atk.hits){
				HitData hd = new HitData(hi);
				// The HitData constructor leaves attackId unset, so it is stamped here from the
				// owning attack.
				hd.attackId = atk.atkId;
				data.hitDatas.Add(hd);
			}

			// Dictionary.Add throws ArgumentException if two attacks in the quest share an atkId.
			Datas.Add(data.attackId, data);
		}
	}
}
