using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace LANBEREX.BLE.Mobile.Util.Data
{
    /// <summary>
    /// Collects the arguments of an event into a blocking stream: the constructor attaches a handler
    /// through subscribe, and Dispose detaches it and closes the stream.
    /// </summary>
    public class EventDataSource<T> : IDataSource<T>, IDataStream<T>, IDisposable
    {
        private readonly Queue<T> _items = new Queue<T>();
        private readonly Action<EventHandler<T>> _unsubscribe;
        private Exception _exception;
        private bool _disposed;

        public string Name { get; }

        public EventDataSource(string name, Action<EventHandler<T>> subscribe, Action<EventHandler<T>> unsubscribe)
        {
            Name = name;
            _unsubscribe = unsubscribe;
            subscribe(OnEvent);
        }

        private void OnEvent(object sender, T args)
        {
            Add(args);
        }

        public bool HasDataWaiting
        {
            get { lock (_items) { return _items.Count > 0; } }
        }

        public bool IsClosed { get; private set; }

        public void Add(T data)
        {
            lock (_items)
            {
                if (IsClosed)
                {
                    return;
                }
                _items.Enqueue(data);
                Monitor.PulseAll(_items);
            }
        }

        public void AddException(Exception e)
        {
            lock (_items)
            {
                _exception = e;
                Monitor.PulseAll(_items);
            }
        }

        public void Close()
        {
            lock (_items)
            {
                IsClosed = true;
                Monitor.PulseAll(_items);
            }
        }

        public void Clear()
        {
            lock (_items)
            {
                _items.Clear();
            }
        }

        /// <summary>
        /// Returns when data or a failure is waiting, the stream is closed or the time is up.
        /// </summary>
        public void WaitForData(int timeoutMs)
        {
            WaitUntil(() => _items.Count > 0 || _exception != null || IsClosed, timeoutMs);
        }

        public T Read()
        {
            return Read(Timeout.Infinite);
        }

        /// <summary>
        /// The oldest item; default when none came in time or the stream closed empty. A failure
        /// passed in with AddException is thrown here.
        /// </summary>
        public T Read(int timeoutMs)
        {
            lock (_items)
            {
                WaitForData(timeoutMs);
                ThrowIfFailed();
                return _items.Count > 0 ? _items.Dequeue() : default(T);
            }
        }

        /// <summary>
        /// Waits until the stream is closed or the time is up, then takes every item gathered.
        /// </summary>
        public IEnumerable<T> ReadAll(int timeoutMs)
        {
            lock (_items)
            {
                WaitUntil(() => _exception != null || IsClosed, timeoutMs);
                ThrowIfFailed();
                var all = _items.ToArray();
                _items.Clear();
                return all;
            }
        }

        private void WaitUntil(Func<bool> condition, int timeoutMs)
        {
            lock (_items)
            {
                var watch = Stopwatch.StartNew();
                while (!condition())
                {
                    var left = timeoutMs == Timeout.Infinite ? Timeout.Infinite : timeoutMs - (int)watch.ElapsedMilliseconds;
                    if (timeoutMs != Timeout.Infinite && left <= 0)
                    {
                        return;
                    }
                    Monitor.Wait(_items, left);
                }
            }
        }

        private void ThrowIfFailed()
        {
            if (_exception != null)
            {
                var e = _exception;
                _exception = null;
                throw e;
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                _unsubscribe(OnEvent);
                Close();
            }
        }
    }
}
