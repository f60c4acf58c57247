// ====================================================================== //
// 
// ステージ上に表示するマップチップを生成、結合する FieldModel クラス
// 
// ====================================================================== //

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// マップチップを管理するモデルクラス
/// </summary>
///
public class FieldModel : MonoBehaviour
{
	/// <summary>
	/// マップチップ一個分の大きさ
	/// </summary>
	public const int meter = 2;
    /// <summary>
	/// Xマップチップ数
	/// </summary>
	[HideInInspector]
    public int mapChipXSize;
    /// <summary>
	/// Zマップチップ数
	/// </summary>
	[HideInInspector]
    public int mapChipZSize;
	/// <summary>
	/// マテリアル差し替え用
	/// </summary>
	public Shader opaqueShader;
	/// <summary>
	/// マテリアル差し替え用
	/// </summary>
	public Shader cutoutShader;	
	/// <summary>
	/// マテリアル差し替え用
	/// </summary>
	public Shader hightFogShader;	
	/// <summary>
	/// 無視用のマテリアル
	/// </summary>
	public Material sharedIgnoreMaterial;
	/// <summary>
	/// 水のマテリアル
	/// </summary>
	public Material sharedWaterMaterial;		
	/// <summary>
	/// 海のマテリアル
	/// </summary>
	public Material sharedSeaMaterial;
	/// <summary>
	/// 油のマテリアル
	/// </summary>
	public Material sharedOilMaterial;

	/// <summary>
	/// アニメーションさせる水面用マテリアル
	/// </summary>
	private Material water;
	/// <summary>
	/// アニメーションさせる海面用マテリアル
	/// </summary>
	private Material sea;
	/// <summary>
	/// アニメーションさせる波用マテリアル
	/// </summary>
	private Material wave;
	/// <summary>
	/// アニメーションさせる油用マテリアル
	/// </summary>
	private Material oil;
	/// <summary>
	/// PlayerMoveで使用する地形属性色を格納したテクスチャ
	/// </summary>
	private Texture2D attributeTexture;
	/// <summary>
	/// 地形属性確認用平面
	/// </summary>
	private GameObject attributePlane;
	/// <summary>
	/// ミニマップに適用するステージ全面テクスチャ
	/// </summary>
	private Texture2D miniMapTexture;
	/// <summary>
	/// ミニマップに適用する境界線テクスチャ
	/// </summary>
	private Texture2D miniMapLineTexture;
	/// <summary>
	/// マップチップ情報リスト
	/// </summary>
	private List<int> chipTextureNo = new List<int>();
    /// <summary>
    /// マップチップを生成する外側のサイズ
    /// </summary>
    public int outsideSize = 5;
	/// <summary>
	/// マップチップから生成されたエフェクトのリスト
	/// </summary>
	private List<EffectController> chipEffects = new List<EffectController>();
	/// <summary>
	/// アニメーション用オフセット
	/// </summary>
	private Vector2 waterOffset = Vector2.zero;
	/// <summary>
	/// アニメーション用オフセット
	/// </summary>
	private Vector2 waveOffset = Vector2.zero;
	/// <summary>
	/// プロジェクタ用マテリアルリスト
	/// </summary>
	private List<Material> projectorMaterials = new List<Material>();
    /// <summary>
    /// プロジェクタ用のオフセット 2層分
    /// </summary>
    Vector2[] _offsets = new Vector2[2];
	/// <summary>
	/// ハイトフォグマテリアルリスト
	/// </summary>
	private List<Material> hightFogMaterials = new List<Material>();
	/// <summary>
	/// プロジェクタの移動
	/// </summary>
	private Vector2 projectorVelocity = new Vector2(0.004f, 0.002f);
	/// <summary>
	/// Pixels per map chip in the minimap texture. SetupFromMapChip sizes the texture as chip count
	/// times this value, and CreateMiniMapTexture uses it as the stride between chip blocks, so a
	/// 10×6 map gives an 80×48 texture.
	/// </summary>
	private int miniMapPixelSize = 8;
	/// <summary>
	/// Pixels per chip in the minimap border-line texture, used the same way as miniMapPixelSize. A
	/// 10×6 map gives a 40×24 texture.
	/// </summary>
	private int miniMapLinePixelSize = 4;
	/// <summary>
	/// Stride per chip when stamping the attribute texture. SetupFromMapChip sizes that texture
	/// with a literal 2 per chip, so the two values have to stay equal or the chip blocks will not
	/// line up with the texture edges.
	/// </summary>
	private int attributePixelSize = 2;

	/// <summary>
	/// プロジェクタのオフセット。
	/// dynamic 用には使わない。
	/// </summary>
	public Vector2 ProjectorVelosity { get { return projectorVelocity; } set { projectorVelocity = value; } }

	/// <summary>
	/// 地形属性テクスチャ取得用
	/// </summary>
	/// <value>The attribute texture.</value>
	public Texture2D AttributeTexture { get { return attributeTexture; } }

	/// <summary>
	/// ミニマップテクスチャ取得用
	/// </summary>
	/// <value>The mini map texture.</value>
	public Texture2D MiniMapTexture { get { return miniMapTexture; } }
	/// <summary>
	/// ミニマップ境界線取得用
	/// </summary>
	/// <value>The mini map line texture.</value>
	public Texture2D MiniMapLineTexture { get { return miniMapLineTexture; } }

	/// <summary>
	/// マップチップを生成する
	/// </summary>
	/// <param name="onComplete">コールバック (成功したかどうか)</param>
	public IEnumerator SetupFromMapChip(int mapChipId, int outsideSize, System.Action<bool> onComplete)
	{
		// 背景色調リセット
		Shader.SetGlobalColor("_BackGroundMulColor", Color.white);

        // マップチップ配置データ.txt を開く
		TextAsset data = null;
		// The field table is loaded as a TextAsset. If the asset is missing or is of another type,
		// the cast yields null and setup stops, reporting false to the callback.
		data = Singleton<ResourceManager>.I.Load(AssetModel.FieldTable.GetAssetPath(mapChipId)) as TextAsset;
        if(data == null)
        {
            Debug.LogError("Not Found FieldTableData : " + mapChipId);
            if (onComplete != null) onComplete(false);
            yield break;
        }
        
		// txtを読み込み
        Debug.Log("txt情報を解読します");
		// ParseMapChipData also writes mapChipXSize and mapChipZSize through its out parameters.
		// It returns null for null data, or an empty list when the header line does not hold
		// exactly two values, and the check below rejects both.
		chipTextureNo = ParseMapChipData(data,out mapChipXSize, out mapChipZSize);
		if (chipTextureNo == null || chipTextureNo.Count <= 0)
		{
			Debug.LogError("chip num = 0");
            if(onComplete != null) onComplete(false);
            yield break;
		}
        // Each yield return null hands control back for a frame, so the texture fills, mesh
        // combining and texture stamping run across several frames instead of one.
        yield return null;

		// 属性テクスチャ作成
		Debug.Log("地面属性テクスチャを生成します");
		// Two pixels per chip on each axis, filled with opaque black. The pixels stay black
		// wherever a cell has no chip, because CreateAttributeTexture only stamps cells whose
		// number is zero or more.
		attributeTexture = CreateTexture(mapChipXSize * 2, mapChipZSize * 2, new Color(0, 0, 0, 1));
		attributeTexture.name = "GroundAttribute";
		
		yield return null;
		
		// ミニマップテクスチャ作成
		Debug.Log("ミニマップテクスチャを生成します");
		// The minimap starts filled with white, and chip blocks are stamped over it later by
		// CreateMiniMapTexture.
		miniMapTexture = CreateTexture(mapChipXSize * miniMapPixelSize, mapChipZSize * miniMapPixelSize, new Color(1, 1, 1, 1));
		miniMapTexture.name = "MiniMap";
		
		yield return null;
		
		// 境界線テクスチャ作成
		Debug.Log("ミニマップ境界線テクスチャを生成します");
		// The border-line texture is also prefilled with white. It is only uploaded to the GPU
		// after stamping, in CreateMiniMapTexture.
		miniMapLineTexture = CreateTexture(mapChipXSize * miniMapLinePixelSize, mapChipZSize * miniMapLinePixelSize, new Color(1, 1, 1, 1));
		miniMapLineTexture.name = "MiniMapLine";

		yield return null;
		
		// 内側フィールド生成
        // 結合用GameObjectリスト
        List<GameObject> combineObjs = new List<GameObject>();
        Debug.Log("フィールドを生成します");
        // Instantiates one prefab per non-negative cell under an "Inside" parent and collects each
        // instance in combineObjs. The list is used to destroy the instances once their geometry
        // has been merged.
        GameObject insideObj = CreateInsideField(combineObjs);
        insideObj.transform.parent = transform;

        // 内部結合
        Debug.Log("フィールドを結合します");
        // Passing true keeps the materials whose names contain HIT_. They become HitAll or
        // HitChara children with MeshColliders, so only the inner field gets collision.
        CombineMeshs(insideObj,true);
        // After combining, the merged children hold all the geometry. Each source chip object is
        // destroyed, together with the mesh its own MeshFilter references. Destroy is deferred to
        // the end of the frame.
        combineObjs.ForEach((GameObject obj) =>
        {
        	// 元々のメッシュを破棄
            if(obj.GetComponent<MeshFilter>() != null)
            {
                UnityEngine.Mesh mesh = obj.GetComponent<MeshFilter>().sharedMesh;
                Destroy(mesh);
            }

            Destroy(obj);
        });
        // The list is emptied so it can collect the outside ring's chips next.
        combineObjs.Clear();
        
		yield return null;
		
		// 外側フィールドを生成
        Debug.Log("フィールドの外側を作成します");
		// The ring width is stored because GetOutsideModelEdgePoints reads it later.
		this.outsideSize = outsideSize;
        GameObject outSideObj = CreateOutsideField(outsideSize, combineObjs);
        outSideObj.transform.parent = transform;
        // 内部結合
        Debug.Log("フィールドの外側を結合します");
        // Passing false drops every material whose name contains HIT_, so the outer ring is drawn
        // but produces no collision objects.
        CombineMeshs(outSideObj,false);
        combineObjs.ForEach((GameObject obj) =>
        {
            if(obj.GetComponent<MeshFilter>() != null)
            {
                UnityEngine.Mesh mesh = obj.GetComponent<MeshFilter>().sharedMesh;
                Destroy(mesh);
            }

            Destroy(obj);
        });
		
		yield return null;
		
		// 地形属性テクスチャ作成
		Debug.Log("地面属性テクスチャを作成します");
		// This runs after both fields are built. It only reads chipTextureNo and the map size, so
		// it does not depend on the combined meshes.
		CreateAttributeTexture();
		
		yield return null;
		
		// ミニマップ用テクスチャ作成
		Debug.Log("ミニマップ用テクスチャを作成します");
		CreateMiniMapTexture(mapChipId);

		yield return null;
		
		// 全行動完了コールバック
		Debug.Log("完了しました");
		// Success is reported only here, after every step has run. The early exits report false.
		if (onComplete != null) onComplete(true);
	}

	/// <summary>
	/// 指定色で塗りつぶしたテクスチャを作成
	/// </summary>
	/// <param name="w"></param>
	/// <param name="h"></param>
	/// <param name="col"></param>
	/// <returns></returns>	
	private Texture2D CreateTexture(int w, int h, Color col)
	{
		// A new texture is created with Unity's default format for the given size. No Apply is
		// done here: the callers upload the pixels after stamping chip images into the texture.
		Texture2D tex = new Texture2D(w, h);
		tex.anisoLevel = 0;
		tex.filterMode = FilterMode.Bilinear;
		tex.wrapMode = TextureWrapMode.Clamp;

		// Every pixel is written one at a time with SetPixel, so the cost grows with w×h.
		for (int x = 0; x < w; ++x)
			for (int y = 0; y < h; ++y)
				tex.SetPixel(x, y, col);
		
		return tex;
	}

	/// <summary>
	/// マップチップ配置データ.txt をパースする
	/// </summary>
	/// <param name="x_size"></param>
	/// <param name="z_size"></param>
	public static List<int> ParseMapChipData(TextAsset mapChipData, out int x_size, out int z_size)
	{
		// 標準マップ情報
		List<int> mapInfo = new List<int>();
		
		// With no data, both sizes are zeroed and null is returned. The caller treats this the
		// same as an empty map.
		if(mapChipData == null)
		{
			x_size = 0;
			z_size = 0;
			Debug.LogError("Null chip data!");
			
			return null;
		}
		
		// データをListに格納してメモリ解放
		x_size = 0;
		// The sizes stay 0 if the header check below fails, and in that case the empty list is
		// returned.
		z_size = 0;

		using (System.IO.StringReader srMapInfo = new System.IO.StringReader(mapChipData.text))
		{
			// 縦横マップチップ数
			string lineInfo = srMapInfo.ReadLine();
			// Spaces are removed so that a header like "3, 2" still splits cleanly. The first line
			// must be "X,Z".
			lineInfo = lineInfo.Replace(" ", string.Empty);
			string[] splitMapInfo = lineInfo.Split(',');
			if (splitMapInfo.Length != 2)
			{				
				Debug.LogError("ParseMapChipData() parse error. Line(1).Length != 2.");
				return mapInfo;
			}
			
			// Convert.ToInt32 throws a FormatException on non-numeric text, so a malformed header
			// fails with an exception rather than with a log entry.
			x_size = System.Convert.ToInt32(splitMapInfo[0]);
			z_size = System.Convert.ToInt32(splitMapInfo[1]);
			
			// -1 で初期化
			for (int i = 0; i < x_size; ++i)
			{
				// The list is prefilled with X×Z entries of -1. Any cell not given in the body
				// stays negative, which every consumer reads as "no chip".
				for (int j = 0; j < z_size; ++j)
				{
					mapInfo.Add(-1);
				}
			}
			
			// マップチップ番号
			int n = 0;
			// The remaining lines are read as one row-major stream. For example, header "3,2" with
			// body lines "0,1,2" and "3,-1,4" gives [0,1,2,3,-1,4].
			while ((lineInfo = srMapInfo.ReadLine()) != null)
			{
				lineInfo = lineInfo.Replace(" ", string.Empty);
				string[] splitLineInfo = lineInfo.Split(',');
				
				for (int j = 0; j < splitLineInfo.Length; ++j)
				{
					// n runs across line breaks, so how values are split into lines does not
					// matter. Only their order does, and more than X×Z values in total throws
					// ArgumentOutOfRangeException.
					mapInfo[n] = System.Convert.ToInt32(splitLineInfo[j]);
					++n;
				}
			} // end while
		}

		return mapInfo;
	}

	/// <summary>
	/// Creates the inside field.
	/// </summary>
	/// <returns>The inside field.</returns>
	private GameObject CreateInsideField(List<GameObject> combineObjs)
	{
        // 内部配置用親オブジェクト
		GameObject insideObj = new GameObject("Inside");
        // The "Inside" parent gets the Stage layer. The combined children later set their own
        // layers.
        insideObj.layer = LayerMask.NameToLayer("Stage");

        // The index is row-major. Negative numbers mark empty cells and are skipped.
        for (int index = 0; index < chipTextureNo.Count; ++index) 
		{	
			int chipNo = chipTextureNo[index];
			if (0 <= chipNo)
			{
				// マップチップパス
				string prefabPath = GetMapChipPath(chipTextureNo[index]);

				// The column is index % X and the row is index / X. With X=3, index 4 gives column
				// 1, row 1.
				int chipX = index % mapChipXSize;
				int chipY = index / mapChipXSize;
				GameObject obj  = CreateMapChip(prefabPath, chipX, chipY);
				// If the prefab lookup fails, the cell is left empty with no log entry.
				if(obj == null)  continue;

				obj.transform.parent = insideObj.transform;
				combineObjs.Add(obj);
			}
		}
		
		return insideObj;
	}

	/// <summary>
	/// 属性テクスチャ作成
	/// </summary>
	private void CreateAttributeTexture()
	{
		// The attribute image of each filled cell is stamped into its 2×2 block of
		// attributeTexture.
		for (var index = 0; index < chipTextureNo.Count; ++index) 
		{
			int chipNo = chipTextureNo[index];
			// Rows are flipped vertically: the target y is (Z-1-row)*2. With Z=3, row 0 lands at
			// y=4 and row 2 at y=0, so data row 0, which CreateMapChip places at the highest world
			// Z, ends up at the top of the texture.
			if (0 <= chipNo)
			{
				// 地形属性テクスチャパスを含むデータを取得する
				string filePath = AssetModel.MapChip.GetAttributeTextureAssetPath(this.chipTextureNo[index]);

                // テクスチャを読み込む
				var attributeTex2D = Singleton<ResourceManager>.I.Load(filePath) as Texture2D;
				
				// 下から右方向へ配置していく
				StorePixel(attributeTex2D, this.attributeTexture, index % this.mapChipXSize * this.attributePixelSize, (this.mapChipZSize - 1) * this.attributePixelSize - (index / this.mapChipXSize) * this.attributePixelSize);
			}
		}

		// Apply uploads the CPU-side pixels to the GPU. Without it, materials sampling this
		// texture would not see the stamped chips, though GetAttributeColor would, because it
		// reads the CPU-side copy.
		attributeTexture.Apply();
	}

	/// <summary>
	/// ミニマップテクスチャ作成
	/// </summary>
	private void CreateMiniMapTexture(int mapId)
	{
		// The first pass stamps each filled cell's minimap image into its 8×8 block, using the
		// same vertical flip as the attribute texture.
		for (int index = 0; index < chipTextureNo.Count; ++index) 
		{	
			int chipNo = chipTextureNo[index];
			if (0 <= chipNo)
			{
				// ミニマップテクスチャパスを含むデータを取得する
				string filePath = AssetModel.MapChip.GetMiniMapTextureAssetPath(this.chipTextureNo[index]);

                // テクスチャを読み込む
                var miniMapTex2D = Singleton<ResourceManager>.I.Load(filePath) as Texture2D;
				
				// 下から右方向へ配置していく
				StorePixel(miniMapTex2D, this.miniMapTexture, index % this.mapChipXSize * this.miniMapPixelSize, (this.mapChipZSize - 1) * this.miniMapPixelSize - (index / this.mapChipXSize) * this.miniMapPixelSize);
			}
		}

		// The minimap pixels are uploaded before the second pass starts on the separate
		// border-line texture.
		miniMapTexture.Apply();
		
		// The second pass stamps the border-line images in 4×4 blocks into miniMapLineTexture,
		// again with row 0 at the top.
		for (int index = 0; index < chipTextureNo.Count; ++index) 
		{	
			int chipNo = chipTextureNo[index];
			if (0 <= chipNo)
			{
				// 地形境界線テクスチャパスを含むデータを取得する
				string filePath = AssetModel.MapChip.GetMiniMapLineTextureAssetPath(this.chipTextureNo[index]);

                // テクスチャを読み込む
				var miniMapLineTex2D = Singleton<ResourceManager>.I.Load(filePath) as Texture2D;

				// 下から右方向へ配置していく
				StorePixel(miniMapLineTex2D, this.miniMapLineTexture, index % this.mapChipXSize * this.miniMapLinePixelSize, (this.mapChipZSize - 1) * this.miniMapLinePixelSize - (index / this.mapChipXSize) * this.miniMapLinePixelSize);
			}
		}
		
		miniMapLineTexture.Apply();
	}

	/// <summary>
	/// 読み込んだテクスチャを指定した、座標から配置する
	/// </summary>
	/// <param name="src"></param>
	/// <param name="dst"></param>
	/// <param name="dstStoreStartX"></param>
	/// <param name="dstStoreStartY"></param>
	private void StorePixel(Texture2D src, Texture2D dst, int dstStoreStartX, int dstStoreStartY)
	{
		// 格納先があるか
		if (src == null || dst == null)
		{
			// 取得失敗
			return;
		}
		
		// 指定の位置から格納開始
		for (int x = 0; x < src.width; ++x)
		{
			// The whole source image is copied pixel by pixel, so sources are expected to match
			// the block size used for the target stride. GetPixel requires the source texture to
			// be readable.
			for (int y = 0; y < src.height; ++y)
			{
				// No bounds check is made on the target. Each source pixel is offset by the block
				// origin passed in by the caller.
				dst.SetPixel(dstStoreStartX + x, dstStoreStartY + y, src.GetPixel(x, y));	
			}
		}
	}

	/// <summary>
	/// Creates the outside field
	/// </summary>
	/// <param name="outsideSize">Outside size.</param>
	/// <returns>The outside field.</returns>
	private GameObject CreateOutsideField(int outsideSize, List<GameObject> combineObjs)
	{
		// 外部配置用親オブジェクト
		GameObject outSideObj = new GameObject("OutSide");
        // The whole ring is built under one "OutSide" parent, so it can be combined in one call.
        outSideObj.layer = LayerMask.NameToLayer("Stage");
		// Both axes run outsideSize cells past each edge. For a 3×2 map with outsideSize 5, x runs
		// from -5 to 7 and z from -5 to 6: 13×12 cells, of which the 6 inner ones are skipped,
		// leaving 150 chips.
		for (int x = -outsideSize; x < mapChipXSize + outsideSize; ++x)
		{
			for (int z = -outsideSize; z < mapChipZSize + outsideSize; ++z)
			{
				// Cells with z below 0 lie before data row 0 and copy that row's chips. Left of
				// the map they take index 0, within its width column x, and right of it the last
				// column (index X-1).
				if (z < 0)
				{
					// (a)下側
					if (x < 0)
					{
						// 一番左上の地形テクスチャ番号を指定
						string mapChipPath = GetMapChipPath(chipTextureNo[0]);
						// A failed lookup here is skipped silently. Only the side cells below log
						// an error.
						GameObject obj = CreateMapChip(mapChipPath, x, z);
						if (obj == null) continue;

                        obj.transform.parent = outSideObj.transform;
                        combineObjs.Add(obj);
					}
					else if (0 <= x && x <= mapChipXSize -1)
					{
						// 一番上の地形テクスチャ番号を指定
						string mapChipPath = GetMapChipPath(chipTextureNo[x]);
						GameObject obj = CreateMapChip(mapChipPath, x, z);
						if (obj == null) continue;

                        obj.transform.parent = outSideObj.transform;
                        combineObjs.Add(obj);
					}
					else if (mapChipXSize <= x)
					{
						// 一番右上の地形テクスチャ番号を指定
						string mapChipPath = GetMapChipPath(chipTextureNo[mapChipXSize - 1]);
						GameObject obj = CreateMapChip(mapChipPath, x, z);
						if (obj == null) continue;

                        obj.transform.parent = outSideObj.transform;
                        combineObjs.Add(obj);
					}
				}
				else if (0 <= z && z <= mapChipZSize -1)
				{
					// (b)左右
					if (x < 0)
					{
						// 一番左の地形テクスチャ番号を指定
						string mapChipPath = GetMapChipPath(chipTextureNo[mapChipXSize * z]);
						
						// Cells left of the map copy the first chip of row z (index X*z). With X=3
						// and z=1 this is index 3.
						GameObject obj = CreateMapChip(mapChipPath, x, z);
						if (obj == null)
						{
							// Resource.Loadで失敗しました
							Debug.LogError("Failed Chip Create! : " + mapChipPath);
							continue;
						}
						obj.transform.parent = outSideObj.transform;
                        combineObjs.Add(obj);
					}
					else if (0 <= x && x <= mapChipXSize - 1)
					{
						// 内側は処理しない
						continue;
					}
					else if (mapChipXSize <= x)
					{
						// 一番右の地形テクスチャ番号を指定
						string mapChipPath = GetMapChipPath(chipTextureNo[mapChipXSize * z + (mapChipXSize -1)]);
						// Cells right of the map copy the last chip of row z (index X*z + X-1).
						// With X=3 and z=1 this is index 5.
						GameObject obj = CreateMapChip(mapChipPath, x, z);
						if (obj == null)
						{
							// Resource.Loadで失敗しました
							Debug.LogError("Failed Chip Create! : " + mapChipPath);
							continue;
						}
						obj.transform.parent = outSideObj.transform;
                        combineObjs.Add(obj);
						
					}
				}
				else if (mapChipZSize <= z)
				{
					// (c)上側
					if (x < 0)
					{
						// 一番左下の地形テクスチャ番号を指定
						string mapChipPath = GetMapChipPath(chipTextureNo[mapChipXSize * (mapChipZSize - 1)]);
						
						// Cells past the last row to the left copy that row's first chip (index
						// X*(Z-1)). For a 3×2 map this is index 3.
						GameObject obj = CreateMapChip(mapChipPath, x, z);
						if (obj == null) continue;
						obj.transform.parent = outSideObj.transform;
                        combineObjs.Add(obj);
					}
					else if (0 <= x && x <= mapChipXSize - 1)
					{
						// 一番下の地形テクスチャ番号を指定
						string mapChipPath = GetMapChipPath(chipTextureNo[mapChipXSize * (mapChipZSize - 1) + x]);
						// Cells past the last row within the map's width copy column x of the last
						// row. For a 3×2 map, x=2 gives index 5.
						GameObject obj = CreateMapChip(mapChipPath, x, z);
						if (obj == null) continue;
                        obj.transform.parent = outSideObj.transform;
                        combineObjs.Add(obj);
					}
					else if (mapChipXSize <= x)
					{
						// 一番右下の地形テクスチャ番号を指定
						string mapChipPath = GetMapChipPath(chipTextureNo[mapChipXSize * mapChipZSize - 1]);

						// The far corner copies the very last chip, index X*Z-1.
						GameObject obj = CreateMapChip(mapChipPath, x, z);
						if (obj == null) continue;
                        obj.transform.parent = outSideObj.transform;
                        combineObjs.Add(obj);
					}
				}
			}
		}
		
		// Every created chip is parented here and also listed in combineObjs, so the caller can
		// destroy them after combining.
		return outSideObj;
	}

	/// <summary>
	/// Gets the map chip path.
	/// </summary>
	/// <returns>The map chip path.</returns>
	/// <param name="mapChipNo">Map chip no.</param>
	private string GetMapChipPath(int mapChipNo)
	{
        // A chip number is turned into a prefab path through AssetModel. The same path also serves
        // as the key into StageManager's prefab table.
        var prefabPath = AssetModel.MapChip.GetPrefabAssetPath(mapChipNo);

		return prefabPath;
	}

	/// <summary>
	/// Creates the map chip.
	/// </summary>
	/// <returns>The map chip.</returns>
	/// <param name="mapChipPath">Map chip path.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	private GameObject CreateMapChip(string mapChipPath, int x, int y)
	{
		// The prefab is taken from StageManager's chips table, which is keyed by path. When the
		// entry is null, no object is created and null is returned.
		var prefabObj = Singleton<StageManager>.I.chips[mapChipPath];

		if (prefabObj != null)
		{
			// Chips are 2 units wide and centred on the origin: posX = -X + 1 + 2x. With X=3,
			// column 0 sits at -2 and column 2 at 2, so the map spans -3 to 3. Negative or
			// too-large indices from the outside ring fall beyond those edges.
			float posX = -0.5f * mapChipXSize * 2.0f + 1.0f + x * 1.0f * 2.0f;
			// posZ = Z - 1 - 2y, so row 0 lies at the highest Z and later rows step toward -Z.
			// With Z=2, row 0 is at 1 and row 1 at -1.
			float posZ =  0.5f * mapChipZSize * 2.0f - 1.0f - y * 1.0f * 2.0f;
			
			return GameObject.Instantiate(prefabObj, new Vector3(posX, 0.0f, posZ), Quaternion.identity) as GameObject;
		}

		return null;
	}
	
	/// <summary>
	/// The town のみのマップを生成する
	/// @attention Townでは、今のところ外側のマップチップを置く処理はしていない。
	/// </summary>
	public void SetupFromSizeForTown(int x, int z)
	{
		// These are loop counters declared up front. Their values are not used after the loops.
		int i = 0;
		int j = 0;
		
		// The sizes are stored so that GetRect, GetAttributeColor and the edge-point helpers work
		// for the town as well.
		mapChipXSize = x;
		mapChipZSize = z;

        var combineObjs = new List<GameObject>();
        // Unlike CreateMapChip, j grows toward +Z here. Position = (i - (X-1)/2)*2, so with X=3
        // the columns sit at -2, 0 and 2.
        for (i = 0; i < mapChipXSize; ++i)
        {
			for (j = 0; j < mapChipZSize; ++j)
			{
				// The two floor prefabs alternate in a checkerboard, selected by (i+j)%2, and are
				// loaded from Resources rather than StageManager.
				var gmObj = GameObject.Instantiate(Resources.Load("MapChip/9000/Prefabs/mdl_bg_9000000" + ((i+j) % 2)),
                    new Vector3((i - 0.5f * (mapChipXSize - 1)) * 2, 0.0f, (j - 0.5f * (mapChipZSize - 1)) * 2), Quaternion.identity) as GameObject;
				// The tiles are parented straight to this object, so the combined children become
				// siblings of the source tiles until those tiles are destroyed below.
				gmObj.transform.parent = transform;
                combineObjs.Add(gmObj);
			}
        }

        // Combining runs on this object itself without colliders, so HIT_ materials are dropped.
        // Collision comes from the box collider added below instead.
        CombineMeshs(gameObject, false);

        // DestroyImmediate removes the source tiles and their meshes at once. With the second
        // argument true, mesh assets may be destroyed as well.
        combineObjs.ForEach((GameObject obj) =>
        {
            if (obj.GetComponent<MeshFilter>() != null)
            {
                UnityEngine.Mesh mesh = obj.GetComponent<MeshFilter>().sharedMesh;
                UnityEngine.Object.DestroyImmediate(mesh, true);
            }

            UnityEngine.Object.DestroyImmediate(obj);
        });
        // The town prefabs were loaded through Resources, and this releases loaded assets that
        // nothing references any more.
        Resources.UnloadUnusedAssets();


		// コライダー追加
		var boxCollider = gameObject.AddComponent<BoxCollider>();
		// The box is sized at 8 units per chip on X and Z and 1 unit tall. For a 3×2 town it is
		// 24×1×16.
		boxCollider.size = new Vector3(mapChipXSize * 4 * 2, 1, mapChipZSize * 4 * 2);
		// The centre is half a unit down, so the box's top face lies exactly at y=0, the ground
		// plane.
		boxCollider.center = new Vector3(0, -0.5f, 0);
	}

    /// <summary>
    /// One batch of CombineInstances that share a material. CombineMeshs keeps each batch under
    /// 65535 vertices.
    /// </summary>
    class CombineObject
    {
        public UnityEngine.Mesh combinedMesh;
        public List<CombineInstance> instances = new List<CombineInstance>();

        /// <summary>
        /// The batch size is summed from the full vertexCount of each instance's mesh, even when an
        /// instance covers only one submesh.
        /// </summary>
        public int GetTotalVertexNum()
        {
            int result = 0;
            foreach (CombineInstance instance in instances)
            {
                result += instance.mesh.vertexCount;
            }
            return result;
        }
        /// <summary>
        /// All instances are merged into one submesh with their transforms applied, which produces
        /// a world-space mesh for the batch.
        /// </summary>
        public void CombineMesh(bool mergeSubMesh, bool useMatrices)
        {
            combinedMesh = new UnityEngine.Mesh();
            combinedMesh.CombineMeshes(instances.ToArray(), mergeSubMesh, useMatrices);
        }
    }

    /// <summary>
    /// Groups the batches for one material. A new batch is opened when adding a mesh would reach
    /// the vertex limit.
    /// </summary>
    class CombineContainer
    {
        public UnityEngine.Material material;
        public List<CombineObject> combines = new List<CombineObject>();
    }

    /// <summary>
    /// Max is not a real kind of output. It only gives the length of the per-type array in
    /// CombineMeshs.
    /// </summary>
    enum CombineType
    {
        Draw,
        CollisionAll,
        CollisionChara,
        Max
    };

    /// <summary>
    /// One final output object. mats lists the renderer materials, and instances holds the
    /// per-batch meshes that are combined into its mesh.
    /// </summary>
    class CombineContainer2
    {
        public CombineType combineType;
        public GameObject combinedObj;
        public List<UnityEngine.Material> mats = new List<UnityEngine.Material>();
        public List<CombineInstance> instances = new List<CombineInstance>();

        public int GetTotalVertexNum()
        {
            int result = 0;
            foreach (CombineInstance instance in instances)
            {
                result += instance.mesh.vertexCount;
            }
            return result;
        }
    }
    /// <summary>
    /// Runs in two passes. First, every child submesh is sorted into per-material batches of under
    /// 65535 vertices and each batch is merged into a world-space mesh. Then those batch meshes are
    /// packed into Draw, HitAll or HitChara child objects with renderers and, optionally,
    /// MeshColliders, which are registered with a CombinedMesh component on root_obj.
    /// </summary>
    CombinedMesh CombineMeshs( GameObject root_obj, bool is_add_collider )
    {
        // The component is added before any validation. If a null material aborts the combine
        // below, root_obj keeps an empty CombinedMesh.
        var combined_mesh = root_obj.AddComponent<CombinedMesh>();

        // The search includes root_obj itself and active children. The combined objects are
        // created only after this array is taken, so they are not picked up again.
        var mesh_filter_vec = root_obj.GetComponentsInChildren<MeshFilter>();
        var container_list = new List<CombineContainer>();

        foreach (var mesh_filter in mesh_filter_vec )
        {
            if (mesh_filter == null) continue;
            if (mesh_filter.sharedMesh == null) continue;

            var mesh_renderer = mesh_filter.GetComponent<MeshRenderer>();
            if (mesh_renderer == null) continue;
            if (mesh_renderer.sharedMaterials == null) continue;
            // Renderers whose material count differs from the mesh's submesh count are skipped
            // entirely, without a log entry.
            if (mesh_renderer.sharedMaterials.Length != mesh_filter.sharedMesh.subMeshCount) continue;

            for( int i = 0; i < mesh_filter.sharedMesh.subMeshCount; i++ )
            {
                if( mesh_renderer.sharedMaterials[i] == null )
                {
                    Debug.LogError("Invalid Null Material!!!: " + root_obj.name + " " + mesh_filter.name + " " + mesh_filter.gameObject.name);
                    Debug.LogError("Position " + mesh_filter.transform.position);
                    // A single null material stops the whole combine and returns null. Batch
                    // meshes are only created in the second pass, so none exist yet at this point.
                    return null;
                }

                // Without colliders, collision-only submeshes are left out entirely, so they never
                // reach either pass.
                if( is_add_collider == false && mesh_renderer.sharedMaterials[i].name.Contains( "HIT_" ) == true )
                {
                    continue;
                }

                var comb = new CombineInstance();
                // The world matrix is baked into each instance, so the batch meshes come out in
                // world space.
                comb.transform = mesh_renderer.transform.localToWorldMatrix;
                comb.subMeshIndex = i;
                comb.mesh = mesh_filter.sharedMesh;

                CombineContainer container = null;
                // Materials are matched by reference, so two material assets with the same name
                // still get separate containers.
                foreach( var cur_container in container_list )
                {
                    if( cur_container.material == mesh_renderer.sharedMaterials[i] )
                    {
                        container = cur_container;
                        break;
                    }
                }

                if( container == null )
                {
                    container = new CombineContainer();
                    container.material = mesh_renderer.sharedMaterials[i];
                    // Each new container starts with one empty batch, so the search below always
                    // has somewhere to begin.
                    container.combines.Add(new CombineObject());
                    container_list.Add(container);
                }

                CombineObject combineobj = null;
                foreach (var cur_combineobj in container.combines)
                {
                    // The first batch that stays below 65535 vertices, the 16-bit index limit, is
                    // chosen. For example, a batch at 65000 cannot take a 600-vertex mesh, because
                    // the total of 65600 is too large, so a new batch is opened.
                    if( cur_combineobj.GetTotalVertexNum() + comb.mesh.vertexCount < 65535 )
                    {
                        combineobj = cur_combineobj;
                        break;
                    }
                }

                if (combineobj == null)
                {
                    combineobj = new CombineObject();
                    container.combines.Add(combineobj);
                }

                combineobj.instances.Add(comb);
            }
        }

        // combine
        var remove_mesh_list = new List<UnityEngine.Mesh>();
        // One list of output objects per CombineType, indexed by the enum value.
        var combined_list = new List<CombineContainer2>[(int)CombineType.Max] { new List<CombineContainer2>(), new List<CombineContainer2>(), new List<CombineContainer2>() };

        foreach (var container in container_list )
        {
            foreach( var combine in container.combines )
            {
                // The batch is merged into a single world-space submesh. It is only an
                // intermediate mesh and is added to remove_mesh_list so that it is destroyed at
                // the end.
                combine.CombineMesh(true, true);
                remove_mesh_list.Add(combine.combinedMesh);

                var combine_type = CombineType.Draw;
                // The output type is decided by the material name. "HIT_allhit" is checked before
                // "HIT_charahit", and any other name is drawn.
                if ( container.material.name.Contains("HIT_allhit") )
                {
                    combine_type = CombineType.CollisionAll;
                }
                else if (container.material.name.Contains("HIT_charahit"))
                {
                    combine_type = CombineType.CollisionChara;
                }

                CombineContainer2 combine2 = null;
                var material_index = -1;

                // Both branches pick the first output object of this type that stays under 65535
                // vertices, whether or not it already lists the material. material_index ends up
                // holding the material's position in the chosen object, or -1 if it is not there.
                foreach( var cur_combine2 in combined_list[ (int)combine_type ] )
                {
                    material_index = cur_combine2.mats.IndexOf( container.material );
                    if ( material_index != -1 )
                    {
                        if( cur_combine2.GetTotalVertexNum() + combine.combinedMesh.vertexCount < 65535 )
                        {
                            combine2 = cur_combine2;
                            break;
                        }
                    }
                    else
                    {
                        if (cur_combine2.GetTotalVertexNum() + combine.combinedMesh.vertexCount < 65535)
                        {
                            combine2 = cur_combine2;
                            break;
                        }
                    }
                }

                if (combine2 == null)
                {
                    combine2 = new CombineContainer2();
                    combine2.combineType = combine_type;

                    switch (combine2.combineType)
                    {
                        case CombineType.Draw:
                            // Output objects are numbered per type in creation order, for example
                            // Draw0, Draw1, HitAll0.
                            combine2.combinedObj = new GameObject("Draw" + combined_list[(int)combine_type].Count);
                            break;
                        case CombineType.CollisionAll:
                            combine2.combinedObj = new GameObject("HitAll" + combined_list[(int)combine_type].Count);
                            break;
                        case CombineType.CollisionChara:
                            combine2.combinedObj = new GameObject("HitChara" + combined_list[(int)combine_type].Count);
                            break;
                    }

                    combined_list[(int)combine_type].Add(combine2);

                    // A fresh object has no materials yet. This clears any index left over from
                    // the objects rejected in the search.
                    material_index = -1;
                }

                // A material is added to mats only the first time it appears in this output
                // object.
                if( material_index == -1 )
                {
                    combine2.mats.Add(container.material);
                    material_index = combine2.mats.Count - 1;
                }

                var comb = new CombineInstance();
                // Identity is used because the batch meshes already hold world-space vertices.
                comb.transform = Matrix4x4.identity;
                comb.mesh = combine.combinedMesh;
                // Index 0 is used because each batch was merged into a single submesh.
                comb.subMeshIndex = 0;

                combine2.instances.Add(comb);
            }
        }

        // create gameobject
        foreach( var cur_list in combined_list )
        {
            foreach( var cur in cur_list )
            {
                // Colliders are only attached to HitAll and HitChara objects, and only when the
                // caller asked for them.
                var adding_collider = cur.combineType != CombineType.Draw && is_add_collider == true;

                if (cur.combineType == CombineType.CollisionChara)
                {
                    // Character-only collision gets its own layer, so it can be filtered apart
                    // from the Stage layer.
                    cur.combinedObj.layer = LayerMask.NameToLayer("StageCharaHit");
                }
                else
                {
                    cur.combinedObj.layer = LayerMask.NameToLayer("Stage");
                }

                // A new GameObject sits at the world origin, and parenting keeps its world
                // position, which matches the world-space vertices.
                cur.combinedObj.transform.parent = root_obj.transform;

                var mesh_filter = cur.combinedObj.AddComponent<MeshFilter>();
                mesh_filter.sharedMesh = new UnityEngine.Mesh();
                // mergeSubMeshes is false, so each instance stays its own submesh. useMatrices is
                // false because the transforms were applied in the first pass.
                mesh_filter.sharedMesh.CombineMeshes(cur.instances.ToArray(), false, false);
                // Every output object under one root gets the same mesh name.
                mesh_filter.sharedMesh.name = root_obj.name + "Mesh";

                var mesh_renderer = cur.combinedObj.AddComponent<MeshRenderer>();

                List<Material> new_mats = new List<Material>();
                foreach( var mat in cur.mats )
                {
                    if (mat == null) continue;

                    int name_length = mat.name.Length;

                    // LastIndexOf(suffix) == length - 4 checks that the name ends with the
                    // four-character suffix. For "rock_cut" (length 8), LastIndexOf("_cut") is 4.
                    // The _ign, _wat, _sea and _oil suffixes swap in the shared materials. The
                    // _opa, _cut and _hgt suffixes keep the material but change its shader, which
                    // affects every user of that material.
                    if (mat.name.LastIndexOf("_ign") == name_length - 4)
                    {
                        new_mats.Add(sharedIgnoreMaterial);
                    }
                    else if (mat.name.LastIndexOf("_wat") == name_length - 4)
                    {
                        new_mats.Add(sharedWaterMaterial);
                    }
                    else if (mat.name.LastIndexOf("_sea") == name_length - 4)
                    {
                        new_mats.Add(sharedSeaMaterial);
                    }
                    else if (mat.name.LastIndexOf("_opa") == name_length - 4)
                    {
                        mat.shader = opaqueShader;
                        new_mats.Add(mat);
                    }
                    else if (mat.name.LastIndexOf("_cut") == name_length - 4)
                    {
                        mat.shader = cutoutShader;
                        new_mats.Add(mat);
                    }
                    else if (mat.name.LastIndexOf("_hgt") == name_length - 4)
                    {
                        mat.shader = hightFogShader;
                        new_mats.Add(mat);
                    }
                    else if (mat.name.LastIndexOf("_oil") == name_length - 4)
                    {
                        new_mats.Add(sharedOilMaterial);
                    }
                    else
                    {
                        new_mats.Add(mat);
                    }
                }

                // The materials are applied in the order of cur.mats.
                mesh_renderer.sharedMaterials = new_mats.ToArray();

                // 古いコンポーネント対応
                mesh_renderer.materials = mesh_renderer.sharedMaterials;

                if (adding_collider == true )
                {
                    // The collider reuses the render mesh that was just built, so it matches the
                    // drawn geometry exactly.
                    var meshCollider = cur.combinedObj.AddComponent<MeshCollider>();
                    meshCollider.sharedMesh = cur.combinedObj.GetComponent<MeshFilter>().sharedMesh;
                }
            }
        }

        // add combined object to CombinedMesh component
        foreach (var cur_list in combined_list)
        {
            foreach (CombineContainer2 cur in cur_list)
            {
                switch( cur.combineType )
                {
                    case CombineType.Draw:
                        // The output objects are registered by type, so the CombinedMesh component
                        // can reach its draw and collision children.
                        combined_mesh.draw.Add(cur.combinedObj);
                        break;
                    case CombineType.CollisionAll:
                        combined_mesh.hitAll.Add(cur.combinedObj);
                        break;
                    case CombineType.CollisionChara:
                        combined_mesh.hitChara.Add(cur.combinedObj);
                        break;
                }
            }
        }

        // remove combine obj
        foreach (var mesh in remove_mesh_list)
        {
            // The intermediate batch meshes are no longer needed once the final meshes have been
            // built from them. They are cleared and destroyed at once.
            mesh.Clear();
            UnityEngine.Object.DestroyImmediate(mesh, true);
        }

        // Returns the component on root_obj, or null when a null material aborted the combine.
        return combined_mesh;
    }

	/// <summary>
	/// ステージを覆うボックスと同等の2D Rectを返す。
	/// エフェクトの生存限界判定などに使われる。
	/// </summary>
	/// <returns>The rect.</returns>
	public Rect GetRect()
	{
		// Each chip is 2 units wide, so a 3×2 map gives Rect(-3, -2, 6, 4) centred on the origin.
		// The Rect's y axis stands for world Z, and the outside ring is not included.
		float w = mapChipXSize * 2;
		float h = mapChipZSize * 2;

		return new Rect(- w * 0.5f, - h * 0.5f, w, h);
	}

	void Start ()
	{
	}

	/// <summary>
	/// モデルからマテリアル情報を更新
	/// </summary>
	public void SetupMaterials()
	{
		// Walks every renderer under this object and sorts its shared materials into the animated
		// slots and the projector and height-fog lists.
		foreach(Renderer renderer in GetComponentsInChildren<Renderer>())
		{
			foreach(Material material in renderer.sharedMaterials)
			{
				// プロジェクタ関連のマテリアルは除外
				if(projectorMaterials.IndexOf(material) != -1) continue;

				// ハイトフォグ情報は除外
				if(hightFogMaterials.IndexOf(material) != -1) continue;

				// Name matches are case-sensitive and the first matching branch wins. Each later
				// match overwrites the slot, so only the last water, sea, wave or oil material
				// found is animated. Materials already in the projector or fog lists are skipped,
				// so a repeated call does not add them twice.
				if(material.name.Contains("Water"))
					water = material;
				else if(material.name.Contains("SeaSurface"))
					sea = material;
				else if(material.name.Contains("wave"))
					wave = material;
				else if(material.name.Contains("OilSurface"))
					oil = material;
				else if(material.HasProperty("_StageRect"))
					projectorMaterials.Add(material);
				else if(material.HasProperty("_FlickTex"))
					hightFogMaterials.Add(material);
			}
		}

		// プロジェクタの大きさもアップデートしておく
		ResetProjectorRect();
	}

	/// <summary>
	/// マテリアルの状態を変化させる
	/// </summary>
	/// <param name="stageData"></param>
	public void UpdateMaterials(StageData stageData)
	{
		// Both colours default to black, so a null stage or a missing environment gives a black
		// _LowColor.
		Color ltop = Color.black;
		Color lbottom = Color.black;

		if(stageData != null)
		{
			// The environment is looked up through StageManager. Its topColor and backColor drive
			// the tint.
			GlobalDataManager.StageEnvironment env = StageManager.GetEnvironment(stageData);
			if(env != null)
			{
				ltop = env.topColor;
				lbottom = env.backColor;
			}
		}

		foreach(Renderer renderer in GetComponentsInChildren<Renderer>())
		{
			foreach(Material material in renderer.sharedMaterials)
			{
				// プロジェクタ関連のマテリアルは除外
				if(projectorMaterials.IndexOf(material) != -1) continue;

				// ハイトフォグ情報は除外
				if(hightFogMaterials.IndexOf(material) != -1) continue;

				// 色調変更
				if(material.HasProperty("_LowColor"))
				{
					// _LowColor is set halfway between the back colour and the top colour.
					material.SetColor("_LowColor", Color.Lerp(lbottom, ltop, 0.5f));
				}
			}
		}
	}

	/// <summary>
	/// プロジェクタ用の矩形情報を更新
	/// </summary>
	public void ResetProjectorRect()
	{
		// The stage rect is doubled in every component. A 3×2 map gives (-6, -4, 12, 8).
		Rect rect = GetRect();
		Vector4 vrect = new Vector4(rect.x * 2, rect.y * 2, rect.width * 2, rect.height * 2);

		foreach(Material material in projectorMaterials)
		{
			material.SetVector("_StageRect", vrect);
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		// 高速化
		if(water != null || sea != null || oil != null)
		{
	        // The water offset moves 0.2 per unit of DeltaTime3D and wraps by subtracting 5 once
	        // it passes 5. It only advances while water, sea or oil was found.
	        waterOffset.x += 0.2f * Singleton<TimeManager>.I.DeltaTime3D;
			if(waterOffset.x > 5.0f) waterOffset.x -= 5.0f;
			
	        // The wave offset moves at half the water speed along y, inside the same check. A wave
	        // material alone therefore stays still.
	        waveOffset.y += 0.1f * Singleton<TimeManager>.I.DeltaTime3D;
			if(waveOffset.y > 5.0f) waveOffset.y -= 5.0f;
			
			if(water != null)
			{
		        water.SetTextureOffset("_MainTex", waterOffset);
				water.SetTextureOffset("_NormalTex", waterOffset);
			}

			if(sea != null)
			{
		        sea.SetTextureOffset("_MainTex", waterOffset);
				sea.SetTextureOffset("_NormalTex", waterOffset);
			}
			
			if(oil != null)
			{
				oil.SetTextureOffset("_Normal1Tex", waterOffset);
				// The second normal map traces a circle of radius 0.5 driven by the water offset.
				oil.SetTextureOffset("_Normal2Tex", new Vector2(Mathf.Sin(waterOffset.x * 1.0f), Mathf.Cos(waterOffset.x * 1.0f)) * 0.5f);
			}
		}
		
		if(wave != null)
		{
			wave.mainTextureOffset = waveOffset;
		}

		// プロジェクタのオフセット計算
		_offsets[0] += projectorVelocity * Singleton<TimeManager>.I.DeltaTime3D;
		// The second layer moves at half speed, so the two projector layers drift apart.
		_offsets[1] += projectorVelocity * 0.5f * Singleton<TimeManager>.I.DeltaTime3D; // 奥はちょっとずらす

		// Each component wraps back into range by subtracting 1 at most once per frame.
		if(_offsets[0].x > 1.0f) _offsets[0] -= new Vector2(1.0f, 0.0f);
		if(_offsets[0].y > 1.0f) _offsets[0] -= new Vector2(0.0f, 1.0f);

		if(_offsets[1].x > 1.0f) _offsets[1] -= new Vector2(1.0f, 0.0f);
		if(_offsets[1].y > 1.0f) _offsets[1] -= new Vector2(0.0f, 1.0f);

		// プロジェクタオフセット適用
		foreach(Material material in projectorMaterials)
		{
			// The two projector layers take the two separate offsets.
			material.SetTextureOffset("_MainTex", _offsets[0]);
			material.SetTextureOffset("_ProjectorTex", _offsets[1]);
		}

		// ハイトフォグのオフセットに書き戻し。レイヤーが２なだけで、プロジェクタとほぼ同じ。
		foreach(Material material in hightFogMaterials)
		{
			// Height fog reuses the slower second-layer offset.
			material.SetTextureOffset("_FlickTex", _offsets[1]);
		}
	}

	void OnDestroy()
	{	
        // Destroys the mesh of every MeshFilter still under this object, including the combined
        // output meshes. With the second argument true, mesh assets may be destroyed as well.
        foreach (var combinedMeshFilter in GetComponentsInChildren<MeshFilter>())
        {
            UnityEngine.Mesh combinedMeshData = combinedMeshFilter.sharedMesh;
            if (combinedMeshData != null) UnityEngine.Object.DestroyImmediate(combinedMeshData, true);
        }
		
        // エフェクトの破棄
		foreach(var effect in chipEffects)
		{
			// Effects are released through EffectManager, and the list is then emptied.
			Singleton<EffectManager>.I.Destroy(effect);
		}
		chipEffects.Clear();
	
		// マテリアル設定の解除
		if(water != null)
		{
			// The animated materials are shared assets that outlive this object, so their offsets
			// are put back to zero.
			water.SetTextureOffset("_MainTex", Vector2.zero);
			water.SetTextureOffset("_NormalTex", Vector2.zero);
		}
		
		if(sea != null)
		{
			sea.SetTextureOffset("_MainTex", Vector2.zero);
			sea.SetTextureOffset("_NormalTex", Vector2.zero);
		}

		if(oil != null)
		{
			oil.SetTextureOffset("_MainTex", Vector2.zero);
			oil.SetTextureOffset("_Normal1Tex", Vector2.zero);
			oil.SetTextureOffset("_Normal2Tex", Vector2.zero);
		}
		
		if(wave != null)
		{
			wave.mainTextureOffset = Vector2.zero;
		}

		// プロジェクタのリセット
		Vector4 reset_vec = new Vector4(0,0,1,1);

		foreach(Material material in projectorMaterials)
		{
            // A destroyed material compares equal to null in Unity, so those entries are skipped.
            if (material == null)
            {
                continue;
            }

			material.SetVector("_StageRect", reset_vec);
			material.SetTextureOffset("_MainTex", Vector2.zero);
			material.SetTextureOffset("_ProjectorTex", Vector2.zero);
			material.SetTexture("_ProjectorTex", null);
			// Besides the reset rect, the offsets are zeroed, the projector texture is removed and
			// alpha is set to 0.15.
			material.SetFloat("_Alpha", 0.15f);
		}
		
		projectorMaterials.Clear();

		foreach(Material material in hightFogMaterials)
		{
			material.SetTextureOffset("_FlickTex", Vector2.zero);
		}
		
		hightFogMaterials.Clear();

		// デバッグ表示用ポリゴンと、地形属性テクスチャを破棄
		if(attributePlane != null)
		{
			Destroy(attributePlane);
			attributePlane = null;
		}

		if(attributeTexture)
		{
			// The three textures were created at runtime in SetupFromMapChip, so they are
			// destroyed here and the fields are cleared.
			Destroy(attributeTexture);
			attributeTexture = null;
		}

		if(miniMapTexture)
		{
			Destroy(miniMapTexture);
			miniMapTexture = null;
		}

		if(miniMapLineTexture)
		{
			Destroy(miniMapLineTexture);
			miniMapLineTexture = null;
		}
	}

	/// <summary>
	/// ステージ上のマップチップ属性カラー値を取得
	/// </summary>
	/// <param name="x"></param>
	/// <param name="z"></param>
	/// <returns></returns>
	public Color GetAttributeColor(float x, float z)
	{
		// World x and z are mapped onto the texture. With a 3×2 map, w is 6, so x=0 gives sx=0.5
		// and pixel column floor(6×0.5)=3. Higher z maps to higher pixel rows, matching the
		// flipped stamping. Points outside the map are handled by GetPixel according to the
		// texture's Clamp wrap mode.
		if(attributeTexture != null)
		{
			float w = mapChipXSize * 2;
			float h = mapChipZSize * 2;

			float sx = (x + w * 0.5f) / w;
			float sz = (z + h * 0.5f) / h;

			return attributeTexture.GetPixel(Mathf.FloorToInt(attributeTexture.width * sx), Mathf.FloorToInt(attributeTexture.height * sz));
		}

		// White is returned before any attribute texture exists and after OnDestroy.
		return Color.white;
	}

	/// <summary>
	/// ビルトイン高速化用。
	/// 内側の四隅の座標
	/// </summary>
	/// <returns></returns>
	public Vector3[] GetInsideModelEdgePoints()
	{
		// These are the half extents of the inner map. With a 3×2 map, w=3 and h=2.
		float w = mapChipXSize * 2 * 0.5f;
		float h = mapChipZSize * 2 * 0.5f;

		return new Vector3[]{
			new Vector3(-w, 0, -h),
			new Vector3( w, 0, -h),
			new Vector3(-w, 0,  h),
			new Vector3( w, 0,  h)
		};
	}
	
	/// <summary>
	/// ビルトイン高速化用
	/// 外側の四隅の座標
	/// </summary>
	/// <returns></returns>
	public Vector3[] GetOutsideModelEdgePoints()
	{
		// The outside ring is counted on both sides. With a 3×2 map and outsideSize 5, w=13 and
		// h=12.
		float w = (mapChipXSize + outsideSize * 2) * 2 * 0.5f;
		float h = (mapChipZSize + outsideSize * 2) * 2 * 0.5f;
		
		return new Vector3[]{
			new Vector3(-w, 0, -h),
			new Vector3( w, 0, -h),
			new Vector3(-w, 0,  h),
			new Vector3( w, 0,  h)
		};
	}

	/// <summary>
	/// プロジェクタ用テクスチャ適用。
	/// </summary>
	/// <param name="tex"></param>
	public void SetupProjectorTexture(Texture2D tex)
	{
		// Every projector material found by SetupMaterials gets the same texture.
		foreach(Material material in projectorMaterials)
		{
			material.SetTexture("_ProjectorTex", tex);
		}

		// テクスチャが無い場合は色調もリセットする
		if(tex == null)
		{
			// Clearing the texture also sets the colour to white and alpha to 0.
			SetupProjectorColor(Color.white, 0);
		}

		// The projector rect is refreshed so that it matches the current map size.
		ResetProjectorRect();
	}

	/// <summary>
	/// プロジェクタ用色調変更
	/// </summary>
	/// <param name="color"></param>
	/// <param name="alpha"></param>
	public void SetupProjectorColor(Color color, float alpha)
	{
		foreach(Material material in projectorMaterials)
		{
			// Colour and alpha are set together on every projector material.
			material.SetColor("_Color", color);
			material.SetFloat("_Alpha", alpha);
		}
	}
	
	/// <summary>
	/// Raises the draw gizmos event.
	/// </summary>
	void OnDrawGizmos()
	{
		// Red vertical lines, 10 units tall, mark the inner corners.
		Gizmos.color = Color.red;
		Vector3[] points = GetInsideModelEdgePoints();
		foreach(Vector3 point in points)
		{
			Gizmos.DrawLine(point, point + Vector3.up * 10);
		}

		// Blue lines mark the corners of the field including the outside ring.
		Gizmos.color = Color.blue;
		points = GetOutsideModelEdgePoints();
		foreach(Vector3 point in points)
		{
			Gizmos.DrawLine(point, point + Vector3.up * 10);
		}
	}
}
