namespace Mineria.Data
{
    /// <summary>
    /// Keeps the last Capacity values pushed; First is the oldest kept, Last the newest.
    /// </summary>
    public sealed class CircularBuffer<T>
    {
        /// <summary>
        /// Worked example with capacity 3: pushing 1, 2, 3, 4 leaves [4, 2, 3] with _start 1. First
        /// is then 2 and Last is 4.
        /// </summary>
        private readonly T[] _items;
        private int _start;
        private int _count;

        public CircularBuffer(int capacity)
        {
            _items = new T[capacity];
        }

        public T First
        {
            // This has meaning only after a Push. Clear does not erase the slots.
            get { return _items[_start]; }
        }

        public T Last
        {
            // Adding the length keeps the modulus non-negative when _start + _count - 1 is -1.
            get { return _items[(_start + _count - 1 + _items.Length) % _items.Length]; }
        }

        public void Push(T value)
        {
            if (_count < _items.Length)
                _items[(_start + _count++) % _items.Length] = value;
            else
            {
                // When full, the oldest value is overwritten and the start moves on by one.
                _items[_start] = value;
                _start = (_start + 1) % _items.Length;
            }
        }

        public void Clear()
        {
            _start = 0;
            _count = 0;
        }
    }
}
