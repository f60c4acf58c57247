/*
 * Loads a table of per-effect lifetimes and instantiates effect prefabs by numeric id, wrapping
 * each in an EffectController. LoadRequest starts LoadDataAsync, which fills lifeTimes and sets
 * IsReady; on failure, an error dialog retries the load when closed. Create looks the prefab up
 * either as a plain resource or inside a shared asset bundle, depending on
 * NetworkManager.UseAssetBundle. The parented overload also applies the loaded lifetime.
 * SearchEffect and Destroy act on existing controllers.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using App;
using App.Network;

/// <summary>
/// エフェクトマネージャ.
/// </summary>
public class EffectManager : Singleton<EffectManager>
{

    #region Fields

    // Game properties
    private float[] lifeTimes;

    // Variables
    private string rootPath = "Effect/";

    #endregion Fields

    /// <summary>
    /// Gets a value indicating whether this instance is ready.
    /// </summary>
    /// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
    public bool IsReady { get; private set; }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// ライフタイムのデータがロードされているかどうか
    /// </summary>
    /// <returns><c>true</c>, if loaded data was ised, <c>false</c> otherwise.</returns>
    public bool IsLoadedData()
    {
        // lifeTimes is only assigned after a successful parse, so this turns true together with
        // IsReady.
        return lifeTimes != null;
    }

    /// <summary>
    /// ロードリクエスト
    /// </summary>
    public void LoadRequest()
    {
        StartCoroutine(LoadDataAsync());
    }

    /// <summary>
    /// 非同期でライフタイムデータのロード
    /// </summary>
    public IEnumerator LoadDataAsync()
    {
        var effect_path = AssetModel.Data.GetBytesAssetPath("Effect");
        yield return StartCoroutine(ResourceManager.I.LoadAsync(effect_path, this, asset =>
        {
            if (asset == null || asset.Error != Error.None || asset.asset == null)
            {
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, asset != null ? asset.Error : Error.Unknown,
                    (Dialog.Result s) =>
                    {
                        // Any dialog result restarts the whole load, so a failing asset keeps
                        // reopening the dialog until loading succeeds.
                        LoadRequest();
                    });
            }
            else
            {
                var bytes = (TextAsset)asset.asset;

                using (Stream st = new MemoryStream(bytes.bytes))
                using (var reader = new BinaryReader(st))
                {
                    int i = 0;
                    var length = (int)reader.BaseStream.Length;
                    var lifeTimeList = new System.Collections.Generic.List<float>();

                    // The asset is a flat run of 4-byte floats, one per effect id in order. A
                    // 12-byte asset yields lifetimes for ids 0, 1 and 2.
                    while (i < length)
                    {
                        lifeTimeList.Add(reader.ReadSingle());
                        i += 4;
                    }
                    lifeTimes = new float[lifeTimeList.Count];
                    lifeTimeList.CopyTo(lifeTimes);
                }

                IsReady = true;
            }
        }, true, false));
    }

    /// <summary>
    /// 生成.
    /// </summary>
    /// <returns>The create.</returns>
    /// <param name="id">Identifier.</param>
    /// <param name="parent">Parent.</param>
    public EffectController Create(int id, Transform parent)
    {
        // Spawned at the parent's world position and rotation first, then attached, so the local
        // values recorded below are relative to the parent.
        EffectController e = Create(id, parent.position, parent.rotation);
        if (e == null)
        {
            return null;
        }

        e.myTransform.parent = parent;
        // Replaces the manager transform that the three-argument Create assigns as Parent.
        e.Parent = parent;

        e.LocalScale = e.myTransform.localScale;
        e.LocalRotation = e.myTransform.localRotation;
        e.LocalPosition = e.myTransform.localPosition;

        // The lifetime is applied only when the table is loaded and covers this id. A negative
        // entry leaves the controller's own lifetime untouched.
        if (lifeTimes != null && id < lifeTimes.Length)
        {
            if (lifeTimes[id] >= 0)
            {
                e.SetLifeTime(lifeTimes[id]);
            }
        }
        return e;
    }

    /// <summary>
    /// 生成.
    /// </summary>
    /// <returns>The create.</returns>
    /// <param name="id">Identifier.</param>
    /// <param name="pos">Position.</param>
    /// <param name="rot">Rotation.</param>
    public EffectController Create(int id, Vector3 pos, Quaternion rot)
    {
        Object eff = null;

        // Without asset bundles the prefab is loaded by its own path. Otherwise it is read out of
        // the union bundle's already loaded asset model.
        if (!NetworkManager.UseAssetBundle)
        {
            var path = AssetModel.Effect.GetAssetPath(id);
            eff = ResourceManager.I.Load(path);
        }
        else
        {
            var asset_model = ResourceManager.I.GetAssetModel(AssetModel.Effect.GetUnionAssetPath());
            eff = asset_model.assetBundle.Load(AssetModel.Effect.GetAssetPath(id));
        }
        GameObject g = null;

        // Offsets are added to the prefab's own pose: a prefab at (0,1,0) created with pos (2,0,0)
        // appears at (2,1,0), and rot is applied after the prefab's rotation.
        if (eff != null)
            g = (GameObject)Instantiate(eff, ((GameObject)eff).transform.position + pos, ((GameObject)eff).transform.rotation * rot);
        else
        {
            // A missing prefab is logged with its path and the caller gets null instead of a
            // controller.
            Debug.LogError("Effect: " + AssetModel.Effect.GetAssetPath(id) + " is not found.");
            return null;
        }
        var e = g.AddComponent<EffectController>();

        if (e == null)
        {
            Destroy(g.gameObject);
            return null;
        }

        // Defaults for a free-standing effect: owned by the manager, auto-destroyed, tagged with
        // its id and marked as managed.
        e.Parent = transform;
        e.IsAutoDestroy = true;
        e.Id = id;
        e.isManaged = true;

        return e;
    }

    /// <summary>
    /// 生成.
    /// </summary>
    /// <returns>The create.</returns>
    /// <param name="id">Identifier.</param>
    public EffectController Create(int id)
    {
        return Create(id, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// エフェクトを検索して返す
    /// </summary>
    /// <returns>The effect.</returns>
    /// <param name="id">Identifier.</param>
    public EffectController SearchEffect(int id)
    {
        // Only controllers in this manager's hierarchy are searched, and the first with a matching
        // Id wins. The result is null when none match.
        EffectController[] es = GetComponentsInChildren<EffectController>();
        foreach (var e in es)
        {
            if (e.Id == id)
            {
                return e;
            }
        }

        return null;
    }

    /// <summary>
    /// エフェクト削除
    /// </summary>
    /// <param name="ef">エフェクトコントローラ.</param>
    public void Destroy(EffectController ef)
    {
        // A null controller is ignored rather than treated as an error.
        if (ef == null)
        {
            return;
        }

        // Unity removes the object at the end of the current frame, not immediately.
        Destroy(ef.gameObject);
        ef = null;
    }

    /// <summary>
    /// エフェクト削除
    /// </summary>
    public void DestroyAll()
    {
    }
}
