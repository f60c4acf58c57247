/*
 * Caches device settings in three in-memory dictionaries keyed by the Key enum's name, and writes
 * them through CryptoPrefs only when Save is called. The typed getters fall back to CryptoPrefs on
 * a cache miss and cache what they read, while the typed setters only touch memory. Both are
 * private, so outside code goes through SetData and GetData, which store objects as JSON strings.
 * HasKey and DeleteKey also consult plain PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 端末に保存しておきたいデータ
/// </summary>
public static class SaveData
{
    /// <summary>
    /// キー
    /// </summary>
    public enum Key
    {
        /// <summary>
        /// Keys are stored by their enum name, so renaming a member orphans its saved value, while
        /// reordering members is harmless.
        /// </summary>
        Language,                   // 使用言語
        Sound,                      // サウンド情報
        Test,                       // テスト用
        Test_PlayerParam,           // テスト用プレイヤーパラメータ
        Test_Environment,           // テスト用環境設定
        Test_UID,                   // テスト用UID
        Account,                    // アカウント情報
        Config,                     // 各種設定情報
        CommonSaveData,             // 共通セーブデータ
        DevelopSaveData,            // デベロップ時に指定するセーブデータを上書きするデータ
        InGame,                     // インゲーム情報
        LocalCardData,              // カード詳細のキャッシュ (LocalCardDataUtil)
    }

    // int型のデータを一時保存
    static Dictionary<string, int> m_SaveDataInt = new Dictionary<string,int>();

    // float型のデータを一時保存
    static Dictionary<string, float> m_SaveDataFloat = new Dictionary<string, float>();

    // string型のデータを一時保存
    static Dictionary<string, string> m_SaveDataString = new Dictionary<string, string>();

    /// <summary>
    /// int型データを保存（SaveData.Save()で端末に保存）
    /// </summary>
    static void SetInt(Key key, int val)
    {
        // Only the cache changes; nothing reaches the device until Save.
        m_SaveDataInt[key.ToString()] = val;
    }

    /// <summary>
    /// int型のデータを取得
    /// </summary>
    static int GetInt(Key key, int defaultValue = 0)
    {
        // A miss reads CryptoPrefs once and caches the result, even a default, so later reads
        // never go back to the device and Save will write that default out.
        if (m_SaveDataInt.ContainsKey(key.ToString()) == true)
        {
            return m_SaveDataInt[key.ToString()];
        }
        else
        {
            // int型のデータを端末から取得
            int val = CryptoPrefs.GetInt(key.ToString(), defaultValue);

            // 一時保存
            m_SaveDataInt[key.ToString()] = val;

            return val;
        }
    }

    /// <summary>
    /// float型データを保存（SaveData.Save()で端末に保存）
    /// </summary>
    static void SetFloat(Key key, float val)
    {
        m_SaveDataFloat[key.ToString()] = val;
    }

    /// <summary>
    /// float型のデータを取得
    /// </summary>
    static float GetFloat(Key key, float defaultValue = 0f)
    {
        // Same cache-then-device lookup as GetInt.
        if (m_SaveDataFloat.ContainsKey(key.ToString()) == true)
        {
            return m_SaveDataFloat[key.ToString()];
        }
        else
        {
            // float型のデータを端末から取得
            float val = CryptoPrefs.GetFloat(key.ToString(), defaultValue);

            // 一時保存
            m_SaveDataFloat[key.ToString()] = val;

            return val;
        }
    }

    /// <summary>
    /// string型データを保存（SaveData.Save()で端末に保存）
    /// </summary>
    static void SetString(Key key, string val)
    {
        m_SaveDataString[key.ToString()] = val;
    }

    /// <summary>
    /// string型のデータを取得
    /// </summary>
    static string GetString(Key key, string defaultValue = "")
    {
        if (m_SaveDataString.ContainsKey(key.ToString()) == true)
        {
            return m_SaveDataString[key.ToString()];
        }
        else
        {
            // Same cache-then-device lookup as GetInt, with the given default stored on a miss.
            string val = CryptoPrefs.GetString(key.ToString(), defaultValue);

            // 保存
            m_SaveDataString[key.ToString()] = val;

            return val;
        }
    }

    /// <summary>
    /// データを保存
    /// </summary>
    public static void SetData<T>(SaveData.Key key, T data)
    {
        // Replaces any cached string for key; the JSON reaches the device on the next Save.
        string str = JSONSerializer.Serialize<T>(data);
        SetString(key, str);
    }

    /// <summary>
    /// データを取得
    /// </summary>
    public static T GetData<T>(SaveData.Key key) where T : new()
    {
        try
        {
            if (HasKey(key) == false)
            {
                // A missing key gives a fresh new T for class types and default(T) for value
                // types, so class callers never receive null.
                return default(T) == null ? new T() : default(T);
            }
            
            string str = GetString(key, string.Empty);
            return JSONSerializer.Deserialize<T>(str);
        }
        catch
        {
            // Deserialization errors fall back to the same value as a missing key, and the stored
            // string is left in place.
            return default(T) == null ? new T() : default(T);
        }
    }

    /// <summary>
    /// キーの有無を確認
    /// </summary>
    public static bool HasKey(SaveData.Key key)
    {
        // The caches are checked before encrypted and plain device storage, so a value that has
        // been set but not yet saved already counts.
        return  m_SaveDataInt.ContainsKey(key.ToString()) == true || 
                m_SaveDataFloat.ContainsKey(key.ToString()) == true || 
                m_SaveDataString.ContainsKey(key.ToString()) == true ||
                CryptoPrefs.HasKey(key.ToString()) == true ||
                PlayerPrefs.HasKey(key.ToString()) == true;
    }

    /// <summary>
    /// キーを削除
    /// </summary>
    public static void DeleteKey(SaveData.Key key)
    {
        // The key is removed from every cache and from both encrypted and plain storage.
        m_SaveDataInt.Remove(key.ToString());
        m_SaveDataFloat.Remove(key.ToString());
        m_SaveDataString.Remove(key.ToString());

        // 暗号化したデータ削除
        CryptoPrefs.DeleteKey(key.ToString());

        // 平文データ削除
        PlayerPrefs.DeleteKey(key.ToString());
    }

    /// <summary>
    /// 全てのキーを削除
    /// </summary>
    public static void DeleteAll()
    {
        // Clears the caches and encrypted storage; plain PlayerPrefs entries are not touched here.
        m_SaveDataInt.Clear();
        m_SaveDataFloat.Clear();
        m_SaveDataString.Clear();

        // 暗号化したデータ削除
        CryptoPrefs.DeleteAll();
    }

    /// <summary>
    /// データを端末保存
    /// </summary>
    public static void Save()
    {
        // Writes every cached entry, including values the getters only read and cached, then
        // commits once with CryptoPrefs.Save.
        foreach (KeyValuePair<string, int> keyValue in m_SaveDataInt)
        {
            CryptoPrefs.SetInt(keyValue.Key, keyValue.Value);
        }
        foreach (KeyValuePair<string, float> keyValue in m_SaveDataFloat)
        {
            CryptoPrefs.SetFloat(keyValue.Key, keyValue.Value);
        }
        foreach (KeyValuePair<string, string> keyValue in m_SaveDataString)
        {
            CryptoPrefs.SetString(keyValue.Key, keyValue.Value);
        }

        // 暗号化して保存
        CryptoPrefs.Save();
    }
}
