// Stand-in for the Aerospike database client (Aerospike.Client, not served by NuGet). There is no
// server: the "cluster" is a data folder, set by the configuration key Aerospike:DataPath
// (appsettings.json beside the program, or the environment variable Aerospike__DataPath; default
// <temp>/aerospike). Records live in <DataPath>/<namespace>/<set>/<digest>.json with their bins and
// expiration, secondary indexes in <DataPath>/<namespace>/.sindex/<name>.json, so every process
// pointed at the same folder reads what another wrote. Only the members the project calls exist.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Configuration;

namespace Aerospike.Client
{
    public sealed class Node
    {
        internal Node(string name, string dataPath)
        {
            Name = name;
            DataPath = dataPath;
        }

        public string Name { get; }
        internal string DataPath { get; }

        public override string ToString() => Name;
    }

    public sealed class AerospikeClient : IDisposable
    {
        private const string IndexFolder = ".sindex";
        private static readonly object s_sync = new();
        private readonly Node _node;

        /// <summary>
        /// In this stub, hostname and port only name the single Node and no connection is made, so
        /// an unreachable host never throws; the real client fails when it cannot reach a cluster.
        /// </summary>
        public AerospikeClient(string hostname, int port)
        {
            var config = new ConfigurationBuilder()
                .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), optional: true)
                .AddEnvironmentVariables()
                .Build();
            var dataPath = config["Aerospike:DataPath"];
            dataPath = string.IsNullOrWhiteSpace(dataPath)
                ? Path.Combine(Path.GetTempPath(), "aerospike")
                : Path.GetFullPath(dataPath, AppContext.BaseDirectory);
            Directory.CreateDirectory(dataPath);
            _node = new Node($"{hostname}:{port}", dataPath);
        }

        /// <summary>
        /// This stub always returns one fixed node, whereas the real client lists the nodes of the
        /// connected cluster.
        /// </summary>
        public Node[] Nodes => new[] { _node };

        public void Put(WritePolicy policy, Key key, params Bin[] bins)
        {
            lock (s_sync)
            {
                var existing = ReadRecord(RecordPath(key));
                var values = existing?.bins ?? new Dictionary<string, object>();
                foreach (var bin in bins)
                {
                    if (bin.value == null)
                        values.Remove(bin.name);
                    else
                        values[bin.name] = bin.value;
                }

                // Here a policy expiration of 0 or -1 both mean never expire, while on a server 0
                // applies the namespace's default-ttl, which may be non-zero; the policy's
                // timeouts and retries are ignored.
                var ttl = policy?.expiration ?? 0;
                var expiration = ttl > 0 ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ttl
                    : ttl == -2 ? existing?.expiration ?? 0 : 0;
                WriteRecord(RecordPath(key), key, new Record(values, (existing?.generation ?? 0) + 1, expiration));
            }
        }

        public Record Get(Policy policy, Key key) => ReadRecord(RecordPath(key));

        public bool Delete(WritePolicy policy, Key key)
        {
            var path = RecordPath(key);
            lock (s_sync)
            {
                if (ReadRecord(path) == null)
                    return false;
                File.Delete(path);
                return true;
            }
        }

        /// <summary>
        /// Scans the statement's set. A filter needs a numeric secondary index on its bin, as on a
        /// server; records whose bin is outside the range, or that fail the predicate, are left out.
        /// </summary>
        public RecordSet Query(QueryPolicy policy, Statement statement)
        {
            // The QueryPolicy is ignored and matching records are read into a list before
            // returning, while the real client streams results from the nodes.
            var filter = statement.Filter;
            if (filter != null && !ReadIndexes(statement.Namespace).Any(i =>
                    i.Bin == filter.Name && i.Type == IndexType.NUMERIC && i.CollectionType == IndexCollectionType.DEFAULT &&
                    (i.Set == null || i.Set == statement.SetName)))
            {
                throw new AerospikeException(ResultCode.INDEX_NOTFOUND, $"Index not found for bin '{filter.Name}'.");
            }

            var predicate = PredExp.Compile(statement.PredExp);
            var folder = Path.Combine(_node.DataPath, statement.Namespace, SetFolder(statement.SetName));
            var records = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.json").Select(ReadRecord).Where(r => r != null)
                : Enumerable.Empty<Record>();
            return new RecordSet(records.Where(r => (filter == null || filter.Matches(r)) && predicate(r)).ToList());
        }

        public IndexTask CreateIndex(Policy policy, string ns, string setName, string indexName, string binName, IndexType indexType) =>
            CreateIndex(policy, ns, setName, indexName, binName, indexType, IndexCollectionType.DEFAULT);

        public IndexTask CreateIndex(Policy policy, string ns, string setName, string indexName, string binName,
            IndexType indexType, IndexCollectionType indexCollectionType)
        {
            var path = Path.Combine(_node.DataPath, ns, IndexFolder, indexName + ".json");
            lock (s_sync)
            {
                if (File.Exists(path))
                    throw new AerospikeException(ResultCode.INDEX_ALREADY_EXISTS, $"Index '{indexName}' already exists.");
                var index = new IndexInfo { Namespace = ns, Set = setName, Name = indexName, Bin = binName, Type = indexType, CollectionType = indexCollectionType };
                WriteAtomically(path, JsonSerializer.SerializeToUtf8Bytes(index));
            }
            return new IndexTask(() => File.Exists(path));
        }

        /// <summary>
        /// Empty in this stub, as there is no connection; the real client closes its cluster
        /// connections here.
        /// </summary>
        public void Dispose()
        {
        }

        internal static IEnumerable<IndexInfo> ReadIndexes(Node node, string ns)
        {
            var namespaces = ns != null ? new[] { Path.Combine(node.DataPath, ns) } : Directory.GetDirectories(node.DataPath);
            return namespaces
                .Select(n => Path.Combine(n, IndexFolder))
                .Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, "*.json"))
                .Select(f => JsonSerializer.Deserialize<IndexInfo>(File.ReadAllBytes(f)))
                .ToList();
        }

        private IEnumerable<IndexInfo> ReadIndexes(string ns) => ReadIndexes(_node, ns);

        private static string SetFolder(string setName) => string.IsNullOrEmpty(setName) ? "NULL" : setName;

        private string RecordPath(Key key)
        {
            var digest = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(key.setName + "\0" + key.userKey)));
            return Path.Combine(_node.DataPath, key.ns, SetFolder(key.setName), digest + ".json");
        }

        /// <summary>Returns null for a missing record; an expired one is removed on the way.</summary>
        private static Record ReadRecord(string path)
        {
            if (!File.Exists(path))
                return null;
            JsonElement root;
            try
            {
                root = JsonDocument.Parse(File.ReadAllBytes(path)).RootElement;
            }
            catch (FileNotFoundException)
            {
                return null;
            }

            var expiration = root.GetProperty("expiration").GetInt64();
            if (expiration != 0 && expiration <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                File.Delete(path);
                return null;
            }

            var bins = ((Dictionary<object, object>)ReadValue(root.GetProperty("bins")))
                .ToDictionary(k => (string)k.Key, v => v.Value);
            return new Record(bins, root.GetProperty("generation").GetInt32(), expiration);
        }

        private static void WriteRecord(string path, Key key, Record record)
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                writer.WriteStartObject();
                writer.WriteString("key", key.userKey);
                writer.WriteNumber("generation", record.generation);
                writer.WriteNumber("expiration", record.expiration);
                writer.WritePropertyName("bins");
                WriteValue(writer, record.bins);
                writer.WriteEndObject();
            }
            WriteAtomically(path, stream.ToArray());
        }

        /// <summary>Integers and floats keep their kind: a float is always written with a decimal point.</summary>
        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    break;
                case string s:
                    writer.WriteStringValue(s);
                    break;
                case bool b:
                    writer.WriteBooleanValue(b);
                    break;
                case double or float or decimal:
                    var text = Convert.ToDouble(value).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                    writer.WriteRawValue(text.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) >= 0 ? text : text + ".0");
                    break;
                case IDictionary map:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in map)
                    {
                        writer.WritePropertyName(Convert.ToString(entry.Key, System.Globalization.CultureInfo.InvariantCulture));
                        WriteValue(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case IEnumerable list:
                    writer.WriteStartArray();
                    foreach (var item in list)
                        WriteValue(writer, item);
                    writer.WriteEndArray();
                    break;
                default:
                    writer.WriteNumberValue(Convert.ToInt64(value));
                    break;
            }
        }

        private static object ReadValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                case JsonValueKind.Number:
                    var raw = element.GetRawText();
                    return raw.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0 ? element.GetDouble() : (object)element.GetInt64();
                case JsonValueKind.Object:
                    return element.EnumerateObject().ToDictionary(p => (object)p.Name, p => ReadValue(p.Value));
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(ReadValue).ToList();
                default:
                    return null;
            }
        }

        private static void WriteAtomically(string path, byte[] content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllBytes(temp, content);
            File.Move(temp, path, true);
        }
    }

    internal sealed class IndexInfo
    {
        public string Namespace { get; set; }
        public string Set { get; set; }
        public string Name { get; set; }
        public string Bin { get; set; }
        public IndexType Type { get; set; }
        public IndexCollectionType CollectionType { get; set; }

        /// <summary>One entry of a "sindex" info reply.</summary>
        public override string ToString() =>
            $"ns={Namespace}:set={Set ?? "NULL"}:indexname={Name}:num_bins=1:bin={Bin}:type={Type}:indextype={CollectionType}:path={Bin}:state=RW";
    }

    public static class Info
    {
        public static string Request(Node node, string command) => Request(null, node, command);

        /// <summary>
        /// Answers the secondary index commands: "sindex-list:" (all), "sindex/{ns}" (one
        /// namespace) and "sindex/{ns}/{name}" (one index, or "FAIL:201" when there is none).
        /// </summary>
        public static string Request(InfoPolicy policy, Node node, string command)
        {
            // Only these sindex commands are answered, and every other command gives FAIL:4 here,
            // while a server answers its full set of info commands.
            if (command == "sindex-list:")
                return string.Join(";", AerospikeClient.ReadIndexes(node, null));

            var parts = command.Split('/');
            if (parts[0] != "sindex" || parts.Length < 2 || parts.Length > 3)
                return $"FAIL:{ResultCode.PARAMETER_ERROR}";

            var indexes = AerospikeClient.ReadIndexes(node, parts[1]);
            if (parts.Length == 2)
                return string.Join(";", indexes);

            var index = indexes.FirstOrDefault(i => i.Name == parts[2]);
            return index == null ? $"FAIL:{ResultCode.INDEX_NOTFOUND}" : index.ToString();
        }
    }
}
