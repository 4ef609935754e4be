/*
 * Binary searches over a list sorted ascending by the comparer, returning insertion positions.
 * LowerBound gives the first index whose element is not less than value, UpperBound the first
 * whose element is greater. Both return Count when no element qualifies, so an empty list yields
 * 0.
 */
using System.Collections.Generic;

public static class ArrayBoundUtility
{
	public delegate int CompareDelegate<Value>(Value a, Value b);

	public delegate Value GetterDelegate<Obj, Value>(Obj obj);

	// value 以上となる最初の位置を返す
	public static int LowerBound<T>(this IList<T> array, T value, Comparer<T> compare)
	{
		int count = array.Count;
		int result = count;
		int first = 0;
		while (count > 0)
		{
			int half = count >> 1;
			int middle = first + half;
			// Equal elements move the answer left here, while UpperBound uses < instead. For
			// [1,3,3,5] and value 3 this gives 1 and UpperBound gives 3.
			if (compare.Compare(value, array[middle]) <= 0)
			{
				count = half;
				result = middle;
			}
			else
			{
				first = middle + 1;
				count = count - half - 1;
			}
		}
		return result;
	}

	public static int LowerBound<T>(this IList<T> array, T value)
	{
		return LowerBound<T>(array, value, Comparer<T>.Default);
	}

	// value より大きくなる最初の位置を返す
	public static int UpperBound<T>(this IList<T> array, T value, Comparer<T> compare = null)
	{
		if (compare == null)
		{
			compare = Comparer<T>.Default;
		}
		int count = array.Count;
		int result = count;
		int first = 0;
		while (count > 0)
		{
			int half = count >> 1;
			int middle = first + half;
			if (compare.Compare(value, array[middle]) < 0)
			{
				count = half;
				result = middle;
			}
			else
			{
				first = middle + 1;
				count = count - half - 1;
			}
		}
		return result;
	}
}
