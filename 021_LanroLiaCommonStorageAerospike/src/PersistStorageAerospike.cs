/*
 * Stores DtoBase objects in Aerospike as JSON text, one record per object. Each record is keyed by
 * the namespace, a set name derived from the object's type and the object's Uid. Every operation
 * opens its own AerospikeClient, runs the server call under a per-instance lock, and disposes the
 * client when it returns. GetVerifiedName turns a type name that has disallowed characters or
 * exceeds 63 bytes into a hash. The filtered LoadObjects reads the whole set, then filters, sorts
 * and pages it in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Aerospike.Client;
using LanroLia.Common.Storage;
using LanroLia.Common.StorageAerospike.Utils;
using LanroLia.DTO;
using LanroLia.Utils.Serialization;

namespace LanroLia.Common.StorageAerospike
{
    public class PersistStorageAerospike : IPersistStorage
    {
        private const string DefaultNameSpace = "lanrolia";
        private const string AerospikeIpAddressDefault = "127.0.0.1";
        /// <summary>
        /// Each record holds the JSON in the value bin, and the metadata bin is always written as
        /// null.
        /// </summary>
        private const string ValueBin = "value";
        private const string MetadataBin = "metadata";
        private const int AerospikePortDefault = 3000;
        /// <summary>
        /// Upper bound, in UTF-8 bytes, that GetVerifiedName keeps set names within.
        /// </summary>
        private const int SetNameLengthMaxBytes = 63;
        /// <summary>
        /// Only ASCII letters, digits, underscore and dot pass. A nested type's '+' or a generic
        /// type's backtick and brackets fail the match and force hashing.
        /// </summary>
        private const string ValidateSetNameRegularExpression = "^[a-zA-Z0-9_.]{1,}$";

        private string HostName { get; }
        private string NameSpace { get; }
        private int Port { get; }
        private WritePolicy WritePolicy { get; }
        private QueryPolicy QueryPolicy { get; }
        /// <summary>
        /// Serializes server calls made through this instance, but clients are created outside the
        /// lock.
        /// </summary>
        private readonly object _syncObject = new();

        public PersistStorageAerospike(string hostname, string nameSpace, int port = AerospikePortDefault)
        {
            // Null or empty arguments fall back to the local defaults, while the port is used as
            // given.
            HostName = string.IsNullOrEmpty(hostname) ? AerospikeIpAddressDefault : hostname;
            NameSpace = string.IsNullOrEmpty(nameSpace) ? DefaultNameSpace : nameSpace;
            Port = port;

            WritePolicy = CreateWritePolicy();
            QueryPolicy = CreateQueryPolicy();
        }

        public PersistStorageAerospike()
        {
            HostName = AerospikeIpAddressDefault;
            Port = AerospikePortDefault;
            NameSpace = DefaultNameSpace;

            WritePolicy = CreateWritePolicy();
            QueryPolicy = CreateQueryPolicy();
        }

        private WritePolicy CreateWritePolicy()
        {
            var policy = new WritePolicy();
            // Has the server store the Uid itself with each record, not only its digest.
            policy.sendKey = true;
            return policy;
        }

        private QueryPolicy CreateQueryPolicy()
        {
            var policy = new QueryPolicy();
            return policy;
        }

        public string GetVerifiedName(Type type)
        {
            var setName = type?.FullName ??
                          throw new InvalidDataException("Cannot get the type of object");
            
            // A name that fails the pattern becomes a 32-character hex hash, which already fits
            // the length limit.
            if (!Regex.IsMatch(setName, ValidateSetNameRegularExpression))
            {
                setName = HashHelper.ComputeHash(setName);
                return setName;
            }
            
            if (System.Text.Encoding.UTF8.GetByteCount(setName) > SetNameLengthMaxBytes)
            {
                // Keeps the short type name readable where possible. A 30-byte Name gives
                // 30+1+32=63 bytes and fits, while a 31-byte Name gives 64 and falls back to the
                // bare hash.
                var shortName = $"{type.Name}_{HashHelper.ComputeHash(setName)}";
                if (System.Text.Encoding.UTF8.GetByteCount(shortName) > SetNameLengthMaxBytes)
                    shortName = HashHelper.ComputeHash(setName);
                return shortName;
            }

            return setName;
        }
        
        public void SaveObject(DtoBase dtoObject)
        {
            // Null objects and empty Uids are rejected before any key is built.
            if (dtoObject == null || string.IsNullOrEmpty(dtoObject.Uid))
                throw new InvalidDataException("Value cannot be null. Parameter name: 'Uid'");

            var setName = GetVerifiedName(dtoObject?.GetType());
            var key = new Key(NameSpace, setName, dtoObject?.Uid);
            var json = JsonSerializationHelper.ToJsonNew(dtoObject);
            var valuePartBin = new Bin(ValueBin, json);
            var metadataPartBin = new Bin(MetadataBin, Value.AsNull);
            // Opens a new connection per call, which the using declaration disposes when the
            // method returns.
            using var client = new AerospikeClient(HostName, Port);

            lock (_syncObject)
            {
                // Put creates the record or overwrites both bins, which is why UpdateObject can
                // reuse this path.
                client.Put(WritePolicy, key, valuePartBin, metadataPartBin);
            }
        }

        public T LoadObject<T>(string dtoUid) where T : DtoBase
        {
            Record record = null;
            var setName = GetVerifiedName(typeof(T));
            var key = new Key(NameSpace, setName, dtoUid);
            
            using var client = new AerospikeClient(HostName, Port);
            
            lock (_syncObject)
            {
                record = client.Get(QueryPolicy, key);
            }

            // A missing record yields null rather than an exception.
            if (record == null)
                return default;

            // Here a record without the value bin throws, whereas LoadObjects silently skips such
            // records.
            if (!record.bins.TryGetValue(ValueBin, out object val))
            {
                throw new InvalidOperationException($"Aerospike property name not found. " +
                                                    $"Model type: '{typeof(T)}'. " +
                                                    $"Model property name: '{ValueBin}'.");
            }
            
            return JsonSerializationHelper.FromJsonNew<T>(val.ToString());
        }

        public void RemoveObject<T>(string dtoUid) where T : DtoBase
        {
            if (string.IsNullOrEmpty(dtoUid))
                throw new InvalidDataException("Value cannot be null. Parameter name: 'Uid'");

            var setName = GetVerifiedName(typeof(T));
            var key = new Key(NameSpace, setName, dtoUid);

            using var client = new AerospikeClient(HostName, Port);
            
            lock (_syncObject)
            { 
                client.Delete(WritePolicy, key);
            }
        }

        public List<T> LoadObjects<T>() where T : DtoBase
        {
            RecordSet rs = null;
            List<T> result = new List<T>();

            // The statement has no filter, so the query returns every record in the type's set.
            var stm = new Statement();
            stm.SetNamespace(NameSpace);
            stm.SetSetName(GetVerifiedName(typeof(T)));

            try
            {
                using var client = new AerospikeClient(HostName, Port);

                lock (_syncObject)
                {
                    rs = client.Query(QueryPolicy, stm);
                }

                while (rs.Next())
                {
                    var record = rs.Record;
                    if (record.bins.TryGetValue(ValueBin, out object val))
                    {
                        var valueObject = JsonSerializationHelper.FromJsonNew<T>(val.ToString());
                        result.Add(valueObject);
                    }
                }
            }
            finally
            {
                // Closes the record set even when deserialization throws partway through.
                rs?.Close();
            }

            return result;
        }

        public void UpdateObject(DtoBase dtoObject)
        {
            SaveObject(dtoObject);
        }

        /// <summary>
        /// Reads the whole set through LoadObjects and applies the expressions as compiled
        /// delegates in memory, so the cost grows with set size whatever the filter.
        /// </summary>
        public List<T> LoadObjects<T>(Expression<Func<T, bool>> whereFilter = null, Expression<Func<T, object>> orderByAscExpression = null, Expression<Func<T, object>> orderByDescExpression = null, int take = 0, int skip = 0) where T : DtoBase
        {
            var result = LoadObjects<T>().ToList().AsEnumerable();
            if (whereFilter != null)
                result = result.Where(whereFilter.Compile());
            if (orderByAscExpression != null)
                result = result.OrderBy(orderByAscExpression.Compile());
            // Sorting again by the descending key makes it the primary order. Because LINQ sorting
            // is stable, the ascending key then only orders ties.
            if (orderByDescExpression != null)
                result = result.OrderByDescending(orderByDescExpression.Compile());
            // Skip runs before Take, so skip 10 and take 5 return items 11 to 15. Zero or negative
            // values disable either step.
            if (skip > 0)
                result = result.Skip(skip);
            if (take > 0)
                result = result.Take(take);
            return result.ToList();
        }
    }
}
