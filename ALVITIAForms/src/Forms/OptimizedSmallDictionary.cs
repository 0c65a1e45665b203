using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Optimized dictionary for keys that are (1) struct and (2) structEnum.
	/// </summary>
	public sealed class OptimizedSmallDictionary<TKey, TValue>
	where TKey : struct
	{
		/// <summary>
		/// _length is static, so it is already set when these instance initializers run. Slot n
		/// holds a live entry only while _isset[n] is true.
		/// </summary>
		private bool[] _isset = new bool[_length];
		private TKey[] _keys = new TKey[_length];
		private TValue[] _values = new TValue[_length];
		private ImmutableDictionary<TKey, TValue> _additional = ImmutableDictionary<TKey, TValue>.Empty;

		private static readonly int _length = 30;

		internal bool Any(Func<TValue, bool> predicate)
		{
			for (int n = 0; n < _length; n++)
			{
				if (_isset[n] && predicate(_values[n]))
					return true;
			}

			foreach (var value in _additional.Values)
			{
				if (predicate(value))
					return true;
			}

			return false;
		}

		/// <summary>
		/// An existing key is updated where it is held first; otherwise the first free slot is used, and
		/// only when all 30 are taken does the key go to _additional.
		/// </summary>
		internal void SetItem(TKey key, TValue value)
		{
			// Update
			for (int n = 0; n < _length; n++)
			{
				if (_isset[n] && Compare(_keys[n], key))
				{
					_values[n] = value;
					return;
				}
			}

			if (_additional.ContainsKey(key))
			{
				_additional = _additional.SetItem(key, value);
				return;
			}

			// Add new item in place
			for (int n = 0; n < _length; n++)
			{
				if (!_isset[n])
				{
					_isset[n] = true;
					_keys[n] = key;
					_values[n] = value;
					return;
				}
			}

			// Add additional
			_additional = _additional.SetItem(key, value);
		}

		/// <summary>
		/// Clears key and value so the freed slot no longer holds references; a key found nowhere
		/// leaves _additional unchanged.
		/// </summary>
		internal void Remove(TKey key)
		{
			for (int n = 0; n < _length; n++)
			{
				if (_isset[n] && Compare(_keys[n], key))
				{
					_isset[n] = false;
					_keys[n] = default(TKey);
					_values[n] = default(TValue);
					return;
				}
			}

			_additional = _additional.Remove(key);
		}

		public bool Compare<T>(T x, T y) => EqualityComparer<T>.Default.Equals(x, y);
	}
}
