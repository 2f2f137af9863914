// Replacement for the Smooth.Slinq plug-in (not available): Slinq<T, C> wraps a sequence (list, array, dictionary, any IEnumerable<T>) and gives the operators the game calls, lazily where Slinq is lazy; Where and ForEach also take an extra parameter passed to the delegate.
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Slinq.Collections;
using Smooth.Slinq.Context;

namespace Smooth.Slinq
{
	public static class Slinqable
	{
		public static Slinq<T, EnumerableContext<T>> Slinq<T>(this IEnumerable<T> source)
		{
			return new Slinq<T, EnumerableContext<T>>(source);
		}
	}

	public struct Slinq<T, C>
	{
		readonly IEnumerable<T> mSource;

		internal Slinq(IEnumerable<T> source)
		{
			mSource = source;
		}

		IEnumerable<T> Source
		{
			get { return mSource ?? Enumerable.Empty<T>(); }
		}

		public Slinq<T, EnumerableContext<T>> Where(Func<T, bool> predicate)
		{
			return new Slinq<T, EnumerableContext<T>>(Source.Where(predicate));
		}

		public Slinq<T, EnumerableContext<T>> Where<P>(Func<T, P, bool> predicate, P parameter)
		{
			return new Slinq<T, EnumerableContext<T>>(Source.Where(item => predicate(item, parameter)));
		}

		public Slinq<U, EnumerableContext<U>> Select<U>(Func<T, U> selector)
		{
			return new Slinq<U, EnumerableContext<U>>(Source.Select(selector));
		}

		public Slinq<U, EnumerableContext<U>> SelectMany<U, C2>(Func<T, Slinq<U, C2>> selector)
		{
			return new Slinq<U, EnumerableContext<U>>(Source.SelectMany(item => selector(item).Source));
		}

		public Slinq<T, EnumerableContext<T>> Skip(int count)
		{
			return new Slinq<T, EnumerableContext<T>>(Source.Skip(count));
		}

		/// <summary>
		/// Stable sort by key, ascending.
		/// </summary>
		public Slinq<T, EnumerableContext<T>> OrderBy<K>(Func<T, K> selector)
		{
			return new Slinq<T, EnumerableContext<T>>(Source.OrderBy(selector));
		}

		public Slinq<T, EnumerableContext<T>> OrderByDescending<K>(Func<T, K> selector)
		{
			return new Slinq<T, EnumerableContext<T>>(Source.OrderByDescending(selector));
		}

		/// <summary>
		/// Groups by key, keys in order of first appearance.
		/// </summary>
		public Slinq<Grouping<K, T>, EnumerableContext<Grouping<K, T>>> GroupBy<K>(Func<T, K> selector)
		{
			return new Slinq<Grouping<K, T>, EnumerableContext<Grouping<K, T>>>(Groups(Source, selector));
		}

		static IEnumerable<Grouping<K, T>> Groups<K>(IEnumerable<T> source, Func<T, K> selector)
		{
			Collections.Lookup<K, T> lookup = new Collections.Lookup<K, T>();
			foreach (T item in source) lookup.Add(selector(item), item);
			foreach (Grouping<K, T> grouping in lookup.Groupings()) yield return grouping;
		}

		public Collections.Lookup<K, T> ToLookup<K>(Func<T, K> selector)
		{
			Collections.Lookup<K, T> lookup = new Collections.Lookup<K, T>();
			foreach (T item in Source) lookup.Add(selector(item), item);
			return lookup;
		}

		public void ForEach(Action<T> action)
		{
			foreach (T item in Source) action(item);
		}

		public void ForEach<P>(Action<T, P> action, P parameter)
		{
			foreach (T item in Source) action(item, parameter);
		}

		public T First()
		{
			return Source.First();
		}

		public T FirstOrDefault()
		{
			return Source.FirstOrDefault();
		}

		public T FirstOrDefault(Func<T, bool> predicate)
		{
			return Source.FirstOrDefault(predicate);
		}

		public bool Any(Func<T, bool> predicate)
		{
			return Source.Any(predicate);
		}

		public bool Contains(T item)
		{
			return Source.Contains(item, EqualityComparer<T>.Default);
		}

		public int Count()
		{
			return Source.Count();
		}

		public List<T> ToList()
		{
			return Source.ToList();
		}
	}
}

namespace Smooth.Slinq.Context
{
	/// <summary>
	/// The context type of every Slinq made here: a plain IEnumerable walk.
	/// </summary>
	public struct EnumerableContext<T>
	{
	}
}

namespace Smooth.Slinq.Collections
{
	using Smooth.Slinq.Context;

	public struct Grouping<K, T>
	{
		public readonly K key;
		public readonly Slinq<T, EnumerableContext<T>> values;

		public Grouping(K key, Slinq<T, EnumerableContext<T>> values)
		{
			this.key = key;
			this.values = values;
		}
	}

	/// <summary>
	/// Values grouped by key; keys keep the order in which they were first added.
	/// </summary>
	public class Lookup<K, T>
	{
		readonly List<K> mKeys = new List<K>();
		readonly Dictionary<K, List<T>> mValues = new Dictionary<K, List<T>>();

		internal void Add(K key, T value)
		{
			List<T> list;
			if (!mValues.TryGetValue(key, out list))
			{
				list = new List<T>();
				mValues.Add(key, list);
				mKeys.Add(key);
			}
			list.Add(value);
		}

		internal IEnumerable<Grouping<K, T>> Groupings()
		{
			foreach (K key in mKeys)
			{
				yield return new Grouping<K, T>(key, mValues[key].Slinq());
			}
		}

		public Slinq<Grouping<K, T>, EnumerableContext<Grouping<K, T>>> SlinqAndDispose()
		{
			return Groupings().ToList().Slinq();
		}
	}
}
