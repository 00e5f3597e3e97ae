// Stand-in for Unity.Collections.NativeArray<T> (Unity Collections package): a fixed-length buffer whose copies share the same items.
using System;

namespace Unity.Collections
{
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] _items;
        private int _length;

        public NativeArray(int length, Allocator allocator)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            }
            _items = new T[length];
            _length = length;
        }

        // A view of the first length items of a buffer that another container owns.
        internal NativeArray(T[] items, int length)
        {
            _items = items;
            _length = length;
        }

        // Stand-in: how many items it holds (read by the stand-in's client RPC delivery).
        internal int Count => _items == null ? 0 : _length;

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return _items[index];
            }
            set
            {
                CheckIndex(index);
                _items[index] = value;
            }
        }

        public void Dispose()
        {
            _items = null;
            _length = 0;
        }

        private void CheckIndex(int index)
        {
            if (_items == null)
            {
                throw new ObjectDisposedException("The NativeArray has been deallocated, it is not allowed to access it");
            }
            if ((uint)index >= (uint)_length)
            {
                throw new IndexOutOfRangeException("Index " + index + " is out of range of '" + _length + "' Length.");
            }
        }
    }
}
