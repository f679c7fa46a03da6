using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Whisper
{
	/// <summary>
	/// Reaches the array behind a List, which .NET Framework doesn't expose.
	/// </summary>
	internal sealed class ListAccessors<T>
	{
		public static readonly ListAccessors<T> instance = new ListAccessors<T>();

		private readonly Func<List<T>, T[]> items;

		private ListAccessors()
		{
			var list = Expression.Parameter(typeof(List<T>));
			FieldInfo field = typeof(List<T>).GetField("_items", BindingFlags.Instance | BindingFlags.NonPublic);
			items = Expression.Lambda<Func<List<T>, T[]>>(Expression.Field(list, field), list).Compile();
		}

		/// <summary>
		/// Writable view of the list's own array, Count elements long.
		/// </summary>
		public Span<T> asSpan(List<T> list)
			=> new Span<T>(items(list), 0, list.Count);

		public void addRange(List<T> list, ReadOnlySpan<T> span)
		{
			foreach (T item in span)
				list.Add(item);
		}
	}
}
