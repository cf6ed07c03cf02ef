using System;
using System.Collections.Generic;

/// <summary>
/// Lets a comparison delegate be passed where an IComparer is needed (List.BinarySearch, Sort).
/// </summary>
public static class ComparisonEx
{
	public static IComparer<T> AsComparer<T>(Comparison<T> comparison)
	{
		return Comparer<T>.Create(comparison);
	}
}
