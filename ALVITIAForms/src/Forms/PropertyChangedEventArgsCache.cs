/*
 * Process-wide singleton that hands out one shared PropertyChangedEventArgs per property name,
 * creating it on first request.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ALVITIA.Forms
{
	public sealed class PropertyChangedEventArgsCache
	{
		public static PropertyChangedEventArgsCache Instance { get; } = new PropertyChangedEventArgsCache();

		private readonly Dictionary<string, PropertyChangedEventArgs> _cache = new Dictionary<string, PropertyChangedEventArgs>();

		private PropertyChangedEventArgsCache() { }

		public PropertyChangedEventArgs Get(string propertyName)
		{
			// The lock keeps concurrent lookups and inserts consistent, so each name maps to a
			// single instance.
			lock (_cache)
			{
				if (_cache.TryGetValue(propertyName, out var value))
					return value;

				value = new PropertyChangedEventArgs(propertyName);
				_cache.Add(propertyName, value);
				return value;
			}
		}
	}
}
