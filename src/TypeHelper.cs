/*
 * Finds types by name across every assembly loaded in the current application domain: GetAllTypes
 * flattens them all, and GetType returns the first assembly's match for a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 型を扱うのを補助する静的クラス
/// </summary>
public static class TypeHelper {
	/// <summary>
	/// 読み込まれているすべてのアセンブリを検索し，見つかる型をすべてシーケンスにして返す
	/// </summary>
	/// <returns>見つかったすべての型</returns>
	public static IEnumerable<Type> GetAllTypes() {
		return
			AppDomain.CurrentDomain.GetAssemblies().
				SelectMany(asm => asm.GetTypes(), (asm, type) => type)
			;
	}

	/// <summary>
	/// 文字列で指定された型名から型を取得する．
	/// </summary>
	/// <param name="typeName">型名</param>
	/// <param name="enforceExisting">シーケンスの最初の要素を返さない場合例外を発生させる</param>
	/// <returns>指定の型名を持つ型．ただし見つからないと null</returns>
	public static Type GetType(string typeName, bool enforceExisting = false) {
		// Null and empty names return null, unless enforceExisting is set, in which case they
		// throw instead.
		if(typeName == null) {
			if(enforceExisting) throw new ArgumentNullException("typeName cannot be null.");
			return null;
		}
		if(typeName == string.Empty) {
			if(enforceExisting) throw new ArgumentException("typeName cannot be empty.");
			return null;
		}

		// Assembly.GetType matches the full, namespace-qualified name and yields null when absent;
		// the query is lazy and searches in GetAssemblies order.
		var v = (
			from asm in AppDomain.CurrentDomain.GetAssemblies()
			let type = asm.GetType(typeName)
			where type != null
			select type
		);

		if(enforceExisting) return LinqEx.First(v);
		return v.FirstOrDefault();
	}
}
