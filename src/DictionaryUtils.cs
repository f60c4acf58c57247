/*
 * Extension methods that look up a Dictionary key, either storing a value made from the key when
 * it is missing or returning the type's default without changing the dictionary.
 */
using System;
using System.Collections.Generic;

public static class DictionaryUtils
{

    // 存在しないなら追加して返す
    public static TValue GetValueOrAddDefault<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, Func<TKey, TValue> defaultValue)
    {
        TValue v;
        if(dict.TryGetValue(key, out v))
        {
            return v;
        }

        v = defaultValue(key);
        dict.Add(key, v);
        return v;
    }



    public static TValue GetValueOrAddNew<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key) where TValue : new()
    {
        // Value types get default(TValue), which is non-null, while reference types get new
        // TValue() because their default is null.
        return dict.GetValueOrAddDefault(key, k => { return default(TValue) != null ? default(TValue) : new TValue(); });
    }

    // 存在しないならデフォルト値を返す
    public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
    {
        TValue v;
        if(dict.TryGetValue(key, out v))
        {
            return v;
        }
        return default(TValue);
    }
}
