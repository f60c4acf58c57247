using System;
using System.Collections.Generic;

/// <summary>
/// Enumeration helpers written as plain loops.
/// </summary>
public static class LinqEx
{
	/// <summary>
	/// The first element; throws when there is none.
	/// </summary>
	public static T First<T>(IEnumerable<T> source)
	{
		if (source == null)
		{
			throw new ArgumentNullException("source");
		}
		foreach (T item in source)
		{
			return item;
		}
		throw new InvalidOperationException("The sequence has no elements.");
	}

	/// <summary>
	/// Calls action for every element, in order.
	/// </summary>
	public static void Each<T>(this IEnumerable<T> source, Action<T> action)
	{
		foreach (T item in source)
		{
			action(item);
		}
	}

	/// <summary>
	/// A new list of what selector makes of every element, in order.
	/// </summary>
	public static List<TResult> Map<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
	{
		List<TResult> result = new List<TResult>();
		foreach (T item in source)
		{
			result.Add(selector(item));
		}
		return result;
	}
}
