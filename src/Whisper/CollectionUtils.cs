using System;
using System.Collections.Generic;

namespace Whisper
{
	internal static class CollectionUtils
	{
		/// <summary>
		/// View of the list's elements; valid until the list changes.
		/// </summary>
		public static ReadOnlySpan<T> span<T>(List<T> list)
			=> ListAccessors<T>.instance.asSpan(list);
	}
}
