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
			var random = new Random();
			var indices = new List<int>(@this.Count);
			for (int i = 0; i < @this.Count; i++) indices.Add(i);
			// Each pick removes its index from the pool, so no position repeats; the count check
			// runs only when enumeration starts.
			while (count > 0)
			{
				var index = random.Next(indices.Count);
				var itemIndex = indices[index];
				indices.RemoveAt(index);
				count--;
				yield return @this[itemIndex];
			}
		}
	}

}
