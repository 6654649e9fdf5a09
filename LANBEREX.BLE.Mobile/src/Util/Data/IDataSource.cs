/*
 * Declares a producer side that adds values or exceptions and closes, and a consumer side that
 * waits for, reads and clears values with millisecond timeouts.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Util.Data
{
    public interface IDataSource<T>
    {
        void Close();
        void Add(T data);
        void AddException(Exception e);
    }

    public interface IDataStream<T>
    {
        bool HasDataWaiting { get; }
        bool IsClosed { get; }

        void Clear();
        void WaitForData(int timeoutMs);
        T Read();
        T Read(int timeoutMs);

        IEnumerable<T> ReadAll(int timeoutMs);
    }
}
