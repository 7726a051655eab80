/*
 * Helpers that avoid re-running a lazy sequence and that pick distinct random items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Util
{

	public static class EnumerableExtensions
	{
		public static IEnumerable<T> AsMultiEnumerable<T>(this IEnumerable<T> @this)
		{
			// Collections pass through unchanged; any other sequence is read once into an array.
			return @this as ICollection<T> ?? @this.ToArray();
		}

		public static IEnumerable<T> GetRandomDistinctElements<T>(this IList<T> @this, int count)
		{
			if (count > @this.Count)
			{
				throw new ArgumentException("count > this.Count", "count");
			}
			var r = new Random();
			var l = new List<int>(@this.Count);
			for (int i = 0; i < @this.Count; i++) l.Add(i);
			// Each pick removes its index from the pool, so no position repeats; the count check
			// runs only when enumeration starts.
			while (count > 0)
			{
				var index = r.Next(l.Count);
				var item = l[index];
				l.RemoveAt(index);
				count--;
				yield return @this[item];
			}
		}
	}

}
