// Stand-in for the Aerospike database client (Aerospike.Client): keys, bins, values, records and
// policies, with only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Aerospike.Client
{
    public sealed class Key
    {
        public readonly string ns;
        public readonly string setName;
        public readonly string userKey;

        /// <summary>
        /// Only string user keys exist in this stub; the real Key also takes integer and byte-array
        /// keys and computes the record digest when it is constructed.
        /// </summary>
        public Key(string ns, string setName, string key)
        {
            this.ns = ns;
            this.setName = setName;
            this.userKey = key;
        }
    }

    public sealed class Value
    {
        public static readonly Value AsNull = new Value(null);

        private Value(object value) => Object = value;

        public object Object { get; }
    }

    public sealed class Bin
    {
        public readonly string name;
        public readonly object value;

        public Bin(string name, long value) { this.name = name; this.value = value; }
        public Bin(string name, string value) { this.name = name; this.value = value; }
        public Bin(string name, IDictionary value) { this.name = name; this.value = value; }
        public Bin(string name, Value value) { this.name = name; this.value = value?.Object; }
    }

    public sealed class Record
    {
        public readonly Dictionary<string, object> bins;
        public readonly int generation;
        /// <summary>Expiration in Unix seconds; 0 means the record never expires.</summary>
        public readonly long expiration;

        public Record(Dictionary<string, object> bins, int generation, long expiration)
        {
            this.bins = bins;
            this.generation = generation;
            this.expiration = expiration;
        }

        public object GetValue(string name) => bins != null && bins.TryGetValue(name, out var value) ? value : null;

        public IDictionary GetMap(string name) => (IDictionary)GetValue(name);

        public long GetLong(string name) => Convert.ToInt64(GetValue(name) ?? 0L);
    }

    public sealed class RecordSet : IDisposable
    {
        private readonly IEnumerator<Record> _records;

        internal RecordSet(IEnumerable<Record> records) => _records = records.GetEnumerator();

        public Record Record => _records.Current;

        public bool Next() => _records.MoveNext();

        public void Close() => _records.Dispose();

        public void Dispose() => Close();
    }

    /// <summary>
    /// This stub's client never reads these timeout, retry and sendKey fields, whereas the real
    /// client applies them to each command.
    /// </summary>
    public class Policy
    {
        public int socketTimeout = 30000;
        public int totalTimeout;
        public int maxRetries = 2;
        public int sleepBetweenRetries;
        public bool sendKey;

        public void SetTimeout(int timeout)
        {
            socketTimeout = timeout;
            totalTimeout = timeout;
        }

        public void SetTimeouts(int socketTimeout, int totalTimeout)
        {
            this.socketTimeout = socketTimeout;
            this.totalTimeout = totalTimeout;
        }
    }

    public sealed class WritePolicy : Policy
    {
        /// <summary>Seconds to live: 0 keeps the namespace default (never), -1 never expires, -2 keeps the current one.</summary>
        public int expiration;
    }

    public sealed class QueryPolicy : Policy
    {
    }

    public sealed class InfoPolicy
    {
        public int timeout = 1000;
    }

    public enum IndexType
    {
        NUMERIC,
        STRING
    }

    public enum IndexCollectionType
    {
        DEFAULT,
        LIST,
        MAPKEYS,
        MAPVALUES
    }

    public static class ResultCode
    {
        public const int PARAMETER_ERROR = 4;
        public const int INDEX_ALREADY_EXISTS = 200;
        public const int INDEX_NOTFOUND = 201;
    }

    public class AerospikeException : Exception
    {
        public AerospikeException(int resultCode, string message) : base($"Error {resultCode}: {message}")
        {
            Result = resultCode;
        }

        public int Result { get; }
    }

    public sealed class IndexTask
    {
        private readonly Func<bool> _isDone;

        internal IndexTask(Func<bool> isDone) => _isDone = isDone;

        /// <summary>The index file is written before the task is returned, so it is complete once it can be read.</summary>
        public void Wait()
        {
            if (!_isDone())
                throw new AerospikeException(ResultCode.INDEX_NOTFOUND, "Index was not created.");
        }
    }
}
