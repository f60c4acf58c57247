/*
 * Masks characters in a UIInput's text and writes the result back to the input on submit.
 * Surrogate code units and code units in several listed ranges each become "*". The parameterless
 * OnSubmit finds the UIInput on the same object. The overload rewrites the input's value, then
 * logs each remaining UTF-16 code unit as hex.
 */
using UnityEngine;
using System;

/// <summary>
/// 入力された文字が変換候補文字( )であるかどうかをチェックする
/// </summary>
/// <remarks>
/// 変換候補文字に含まれている文字を入力した場合、メール送信時に不正な文字列になってしまう
/// メール送信ボタンに付けるか、onSubmitで動かして動作確認して下さい
/// </remarks>
public class UIInputWcatValidation : MonoBehaviour
{
    #region public method

    public void OnSubmit()
    {
        var input = GetComponent<UIInput>();
        if (input != null)
        {
            OnSubmit(input);
        }
    }

    /// <summary>
    /// 入力文字列の検証
    /// </summary>
    public void OnSubmit(UIInput input)
    {
        input.value = Validation(input.value);

        var source = input.value;
        var result = string.Empty;

        for (var i = 0; i < source.Length; i++)
        {
            var c = source.Substring(i, 1);
            var ucs = StringToInt32(c);

            result += string.Format("0x{0:X4} ", ucs);
        }

        Debug.Log("[HOGE]" + result);
    }

    /// <summary>
    /// 変換候補文字を見つけたら * に変換する
    /// </summary>
    public string Validation(string source)
    {
        // After each replacement the scan restarts from the beginning through recursion, so one
        // call fixes one character and a string with n matches recurses n times.
        for (var i = 0; i < source.Length; i++)
        {
            if (Char.IsSurrogate(source, i))
            {
                // A valid pair at i is two code units and becomes one "*"; a lone surrogate
                // removes only one unit.
                source = source.Remove(i, Char.IsSurrogatePair(source, i) ? 2 : 1);
                source = source.Insert(i, "*");
                return Validation(source);
            }
            var c = source.Substring(i, 1);
            // Example: a code unit of 0x2460 lies in the second range, so "a", that unit, "b"
            // becomes "a*b".
            var ucs = StringToInt32(c);

            //http://ja.wikipedia.org/wiki/Unicode%E3%81%AE%E7%99%BD%E4%B8%B8%E6%95%B0%E5%AD%97%E3%81%A8%E9%BB%92%E4%B8%B8%E6%95%B0%E5%AD%97%E3%81%AE%E4%B8%80%E8%A6%A7
            if ((0x2150 <= ucs && ucs <= 0x219F) || (0x2460 <= ucs && ucs <= 0x24EF) ||
                (0x2600 <= ucs && ucs <= 0x2660) || (0x3220 <= ucs && ucs <= 0x324F) ||
                (0x3280 <= ucs && ucs <= 0x33FF))
            {
                source = source.Remove(i, 1);
                source = source.Insert(i, "*");
                return Validation(source);
            }
        }

        return source;
    }
    #endregion

    #region private method

    public static int StringToInt32(string s)
    {
        // Encoding.Unicode is UTF-16 little-endian, so bytes 0 and 1 are the low and high byte of
        // the first code unit; the string must hold at least one character.
        var b = System.Text.Encoding.Unicode.GetBytes(s);

        return (b[1] << 8) + b[0];
    }
    #endregion
}
