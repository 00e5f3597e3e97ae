// Stand-in for Unity.Collections.NativeList<T> (Unity Collections package): a growable buffer whose copies share the same items.
using System;

namespace Unity.Collections
{
    public struct NativeList<T> : IDisposable where T : unmanaged
    {
        private Storage _storage;

        public NativeList(int initialCapacity, Allocator allocator)
        {
            // The allocator is ignored here; Unity allocates native memory with it.
            _storage = new Storage();
            _storage.items = new T[Math.Max(1, initialCapacity)];
        }

        public void Add(in T value)
        {
            if (_storage.length == _storage.items.Length)
            {
                Array.Resize(ref _storage.items, _storage.items.Length * 2);
            }
            _storage.items[_storage.length] = value;
            _storage.length++;
        }

        public void Clear()
        {
            _storage.length = 0;
        }

        // A NativeArray over the list's current items; it no longer follows the list once the list grows.
        public NativeArray<T> AsArray()
        {
            return new NativeArray<T>(_storage.items, _storage.length);
        }

        public void Dispose()
        {
            _storage.items = Array.Empty<T>();
            _storage.length = 0;
        }

        private sealed class Storage
        {
            public T[] items;
            public int length;
        }
    }
}
