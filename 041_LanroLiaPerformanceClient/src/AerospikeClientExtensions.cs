/*
 * Asks a cluster node's info interface for secondary index metadata and parses the text reply.
 * GetAllIndexes turns the index list into SecondaryIndex objects and filters them by set.
 * IndexExists asks about one named index and reads whether the reply is a success or a FAIL. Both
 * methods send their requests only to the first node in client.Nodes.
 */
using Aerospike.Client;
using System;
using System.Collections.Generic;

namespace LanroLia.Performance.Client;

internal static class AerospikeClientExtensions
{
    /// <summary>
    /// Get all secondary indexes
    /// </summary>
    /// <param name="client"><see cref="AerospikeClient"/>Aerospike client</param>
    /// <param name="namespace">Filter indexes by namespace</param>
    /// <param name="setName">Filter indexes by set name</param>
    /// <param name="includeNonSetIndexes">Flags specifying whether to include indexes not related to any set</param>
    /// <returns>List of indexes</returns>
    /// <exception cref="ArgumentNullException"><paramref name="client"/> is <see langword="null"/>.</exception>
    public static List<SecondaryIndex> GetAllIndexes(this AerospikeClient client, 
        string? @namespace = null, string? setName = null, bool includeNonSetIndexes = true)
    {
        if (client is null)
        {
            throw new ArgumentNullException(nameof(client));
        }

        // With no namespace the whole index list is requested; a non-empty namespace switches to
        // the listing for that namespace.
        var command = "sindex-list:";

        if (!string.IsNullOrEmpty(@namespace))
        {
            command = $"sindex/{@namespace}";
        }

        var result = Info.Request(client.Nodes[0], command);
        var listResult = new List<SecondaryIndex>();

        if (string.IsNullOrEmpty(result))
        {
            return listResult;
        }

        // The reply is parsed as entries split at ';', each one index written as colon-separated
        // name=value pairs, e.g. "ns=test:set=s1:indexname=i1"; an empty reply returns the empty
        // list above.
        var indexes = result.Split(';', StringSplitOptions.RemoveEmptyEntries);

        foreach (var indexesSplit in indexes)
        {
            var indexProperties = indexesSplit.Split(':', StringSplitOptions.RemoveEmptyEntries);
            var index = new Dictionary<string, string>();
            
            foreach (var indexProperty in indexProperties)
            {
                // Splitting at the first '=' only keeps any later '=' inside the value. A pair
                // without '=' aborts the whole parse, and a name repeated within one entry makes
                // Dictionary.Add throw.
                var indexPropertyPair = indexProperty.Split('=', 2);
                if (indexPropertyPair.Length != 2)
                {
                    throw new InvalidOperationException($"Cannot parse index property '{indexProperty}'.");
                }

                index.Add(indexPropertyPair[0], indexPropertyPair[1]);
            }
            listResult.Add(new SecondaryIndex(index));
        }

        if (setName is not null)
        {
            // Keeps the indexes on the requested set plus the indexes with no set; the next filter
            // drops the latter when includeNonSetIndexes is false.
            listResult.RemoveAll(i => i.SetName != setName && i.SetName is not null);
        }

        if (!includeNonSetIndexes)
        {
            listResult.RemoveAll(i => i.SetName is null);
        }

        return listResult;
    }

    public static bool IndexExists(this AerospikeClient client,
        string @namespace,
        string indexName)
    {
        if (client is null)
        {
            throw new ArgumentNullException(nameof(client));
        }

        if (string.IsNullOrWhiteSpace(@namespace))
        {
            throw new ArgumentException($"Namespace is null or empty.", nameof(@namespace));
        }

        if (string.IsNullOrWhiteSpace(indexName))
        {
            throw new ArgumentException($"Index name is null or empty.", nameof(indexName));
        }

        var infoString = $"sindex/{@namespace}/{indexName}";
        var result =  Info.Request(null, client.Nodes[0], infoString);
        
        // Any reply that doesn't start with FAIL counts as existing. A reply such as "FAIL:<code>"
        // counts as existing only when the code equals INDEX_ALREADY_EXISTS, and an unparsable
        // code gives false.
        if (result.StartsWith("FAIL"))
        {
            var info = result.Split(':');
            if (info.Length > 1 && int.TryParse(info[1].Trim(), out var code))
            {
                return code == ResultCode.INDEX_ALREADY_EXISTS;
            }
            return false;
        }

        return true;
    }
}
