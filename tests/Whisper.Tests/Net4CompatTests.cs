/*
 * Exercises the compatibility helpers: appending a span to a List, viewing lists as spans, TryAdd,
 * AddOrUpdate and pair listing on a ConditionalWeakTable, and a 64-bit tick count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

namespace Whisper.Tests
{
	public class Net4CompatTests
	{
		[Fact]
		public void spansTablesAndTicks()
		{
			var list = new List<int> { 1 };
			list.AddRange(new ReadOnlySpan<int>(new[] { 2, 3 }));
			Assert.Equal(new[] { 1, 2, 3 }, list.span().ToArray());
			IReadOnlyList<int> other = new ReadOnlyCollection<int>(new[] { 4, 5 });
			Assert.Equal(new[] { 4, 5 }, other.span().ToArray());

			var table = new ConditionalWeakTable<string, string>();
			// new string builds a separate instance, so the weak table's key isn't an interned
			// literal shared with other code.
			string key = new string('k', 1);
			table.TryAdd(key, "first");
			// TryAdd leaves an existing entry in place, so the value stays "first".
			table.TryAdd(key, "second");
			Assert.Equal("first", table.list().Single().Value);
			table.AddOrUpdate(key, "third");
			Assert.Equal("third", table.list().Single(p => p.Key == key).Value);

			long before = Net4Compat.tickCount64;
			Thread.Sleep(20);
			long after = Net4Compat.tickCount64;
			Assert.True(before > 0);
			// After a 20 ms sleep only a lower bound of 10 is asserted, leaving room for a coarse
			// timer.
			Assert.True(after >= before + 10);
		}
	}
}
