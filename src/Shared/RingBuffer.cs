/*
 * The field start indexes the oldest item and count says how many are held; positions wrap around
 * the fixed array by modulo.
 */
using System.Collections;
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// Keeps the newest capacity items; adding to a full buffer drops the oldest. Enumerates
    /// oldest first.
    /// </summary>
    public class RingBuffer<T> : IEnumerable<T>
    {
        private readonly T[] items;
        private int start;
        private int count;

        public RingBuffer(int capacity)
        {
            items = new T[capacity];
        }

        public void Add(T item)
        {
            // Writes the slot after the newest item; when the buffer is full that slot is the
            // oldest one, so start moves on. For example, capacity 3 holding a, b, c with start 0:
            // adding d writes index 0 and start becomes 1, so the buffer reads b, c, d.
            items[(start + count) % items.Length] = item;
            if (count < items.Length)
                count++;
            else
                start = (start + 1) % items.Length;
        }

        public T[] ToArray()
        {
            var result = new T[count];
            for (var i = 0; i < count; i++)
                result[i] = items[(start + i) % items.Length];
            return result;
        }

        /// <summary>
        /// Enumerates a snapshot array, so adding items during a loop doesn't disturb it.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>) ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
