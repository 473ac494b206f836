namespace Oblatix.CyveTor.Shared
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A cache that keeps the most recently used entries up to its capacity, each for at most its expiry.
    /// </summary>
    public class LruCache<TKey, TValue>
    {
        private readonly int? _capacity;
        private readonly TimeSpan? _expiry;
        private readonly Dictionary<TKey, LinkedListNode<(TKey Key, TValue Value, DateTime AddedUtc)>> _entries = new Dictionary<TKey, LinkedListNode<(TKey, TValue, DateTime)>>();
        private readonly LinkedList<(TKey Key, TValue Value, DateTime AddedUtc)> _usage = new LinkedList<(TKey, TValue, DateTime)>();

        public LruCache()
        {
        }

        public LruCache(int capacity)
        {
            _capacity = capacity;
        }

        public LruCache(int? capacity, TimeSpan expiry)
        {
            _capacity = capacity;
            _expiry = expiry;
        }

        public TValue this[TKey key]
        {
            set => Add(key, value);
        }

        public void Add(TKey key, TValue value)
        {
            lock (_entries)
            {
                if (_entries.TryGetValue(key, out var existing))
                {
                    _usage.Remove(existing);
                }

                _entries[key] = _usage.AddFirst((key, value, DateTime.UtcNow));
                if (_capacity.HasValue && _entries.Count > _capacity.Value)
                {
                    _entries.Remove(_usage.Last.Value.Key);
                    _usage.RemoveLast();
                }
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_entries)
            {
                value = default(TValue);
                if (!_entries.TryGetValue(key, out var node))
                {
                    return false;
                }

                if (_expiry.HasValue && DateTime.UtcNow - node.Value.AddedUtc > _expiry.Value)
                {
                    _entries.Remove(key);
                    _usage.Remove(node);
                    return false;
                }

                _usage.Remove(node);
                _usage.AddFirst(node);
                value = node.Value.Value;
                return true;
            }
        }

        public bool ContainsKey(TKey key) => TryGetValue(key, out _);

        public TValue GetValueOrDefault(TKey key) => TryGetValue(key, out var value) ? value : default(TValue);
    }
}
