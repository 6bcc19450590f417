/*
 * Holds a list of values and reorders them pseudo-randomly in place by giving each value a random
 * integer weight and sorting on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Utility
{
    public class ArrayMixer<T>
	{
		private class ListItem
		{
			public int weight;
			public T value;
			public ListItem(T value)
			{
				this.weight = 0;
				this.value = value;
			}
		}

		List<ListItem> array = new List<ListItem>();

		public ArrayMixer()
		{
		}

		public ArrayMixer(T[] items)
		{
			for (int i = 0; i < items.Length; i++)
			{
				array.Add(new ListItem(items[i]));
			}
		}

		public void Add(T item)
		{
			array.Add(new ListItem(item));
		}

		public void Mix()
		{
			for (int i = 0; i < array.Count; i++)
			{
				// Weights fall in 0 to Count-1 because the int Range excludes its upper bound, so
				// with 4 items each weight is 0 to 3. The order of equal weights is left to
				// List.Sort.
				array[i].weight = UnityEngine.Random.Range(0, array.Count);
			}
			array.Sort(Compare);
		}

		private int Compare(ListItem left, ListItem right)
		{
			return left.weight - right.weight;
		}

		public int Count { get { return array.Count; } }

		public T this[int i]
		{
			get { return array[i].value; }
		}

		public T[] ToArray()
		{
			return array.Select(x => x.value).ToArray();

		}

		public List<T> ToList()
		{
			return array.Select(x => x.value).ToList();
		}
	}
}
