/*
 * Adapts delegates to the standard comparer interfaces, so lambdas can drive hashed collections
 * and sorting.
 */
using System;
using System.Collections.Generic;

namespace Light2D
{
	internal class GenericEqualityComparer<T> : IEqualityComparer<T>
	{
		private Func<T, T, bool> distinct;
		private Func<T, int> hash;

		public GenericEqualityComparer(Func<T, T, bool> distinct,
			Func<T, int> hash)
		{
			this.distinct = distinct;
			this.hash = hash;
		}

		/// <summary>
		/// Identical references and nulls are settled here, so the distinct delegate only sees two
		/// non-null values. For value types both checks are false, so the delegate always runs.
		/// </summary>
		public bool Equals(T x, T y)
		{
			if (object.ReferenceEquals(x, y)) {
				return true;
			}

			if (object.ReferenceEquals(x, null) ||
				object.ReferenceEquals(y, null)) {
				return false;
			}

			return distinct(x, y);
		}

		public int GetHashCode(T obj)
		{
			return hash(obj);
		}
	}

	internal class GenericComparer<T> : IComparer<T>
	{
		private Func<T, T, int> comparer;

		public GenericComparer(Func<T, T, int> comparer)
		{
			this.comparer = comparer;
		}

		public int Compare(T x, T y)
		{
			return comparer(x, y);
		}
	}
}
