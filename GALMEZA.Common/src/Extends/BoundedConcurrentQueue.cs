using System;
using System.Collections.Concurrent;

namespace GALMEZA.Common.Extends
{
    /// <summary>
    /// Holds at most maxSize items and drops the oldest on overflow. With maxSize 3, enqueueing 1,
    /// 2, 3, 4 leaves 2, 3, 4.
    /// </summary>
    public class BoundedConcurrentQueue<T>
    {
        private readonly int _maxSize;
        private readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();
        private readonly object _syncLock = new object();

        public int Count => _queue.Count;

        public BoundedConcurrentQueue(int maxSize)
        {
            if (maxSize < 1)
                throw new ArgumentException("Max size must be at least 1.");

            _maxSize = maxSize;
        }

        public void Enqueue(T item)
        {
            // Serialize to ensure that the count is always correct.
            lock (_syncLock)
            {
                _queue.Enqueue(item);

                // Check for count over max size,
                // and remove oldest items until the max size is met.
                while (_queue.Count > _maxSize && _queue.TryDequeue(out _))
                {
                }
            }
        }

        /// <summary>
        /// Not taken under the lock, so it can interleave with the trimming in Enqueue.
        /// </summary>
        public bool TryDequeue(out T result)
        {
            return _queue.TryDequeue(out result);
        }
    }
}
