using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Whisper
{
	/// <summary>
	/// Lists a ConditionalWeakTable through its internal Keys, which .NET Framework doesn't expose.
	/// </summary>
	internal static class WeakTableList<K, V>
		where K : class
		where V : class
	{
		private static readonly PropertyInfo keys = typeof(ConditionalWeakTable<K, V>)
			.GetProperty("Keys", BindingFlags.Instance | BindingFlags.NonPublic);

		public static IEnumerable<KeyValuePair<K, V>> list(ConditionalWeakTable<K, V> table)
		{
			foreach (K key in (IEnumerable<K>)keys.GetValue(table))
			{
				if (table.TryGetValue(key, out V value))
					yield return new KeyValuePair<K, V>(key, value);
			}
		}
	}
}
