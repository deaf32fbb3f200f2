/*
 * Holds one secondary index's properties, parsed from the name=value pairs that GetAllIndexes
 * collects. Every key read below must be present, or the dictionary indexer throws
 * KeyNotFoundException.
 */
using Aerospike.Client;
using System;
using System.Collections.Generic;

namespace LanroLia.Performance.Client;

internal sealed class SecondaryIndex
{
    private const string DBNull = "NULL";

    public string Namespace { get; }
    public string SetName { get; }
    public string Name { get; }
    public string BinName { get; }
    public string Path { get; }
    public IndexType Type { get; }
    public IndexCollectionType? IndexType { get; }
    public SecondaryIndexState State { get; }

    internal SecondaryIndex(Dictionary<string, string> rawObject)
    {
        this.Namespace = rawObject["ns"];
        this.SetName = rawObject["set"];
        this.Name = rawObject["indexname"];
        this.BinName = rawObject["bin"];
        this.Path = rawObject["path"];
        // Type is parsed ignoring case and throws on unknown text; indextype uses a case-sensitive
        // TryParse and leaves IndexType null when parsing fails.
        this.Type = Enum.Parse<IndexType>(rawObject["type"], true);
        this.State = ParseIndexState(rawObject["state"]);

        if (Enum.TryParse<IndexCollectionType>(rawObject["indextype"], out var type))
        {
            this.IndexType = type;
        }

        // A set reported as the text NULL means the index belongs to no set, which the set filters
        // in GetAllIndexes rely on.
        if (this.SetName == DBNull)
        {   
            this.SetName = null;
        }
    }

    private static SecondaryIndexState ParseIndexState(string state)
    {
        return state switch
        {
            "WR" => SecondaryIndexState.WriteOnly,
            "RW" => SecondaryIndexState.ReadWrite,
            _ => throw new ArgumentException($"Unknown value '{state}' of index state.", nameof(state)),
        };
    }
}
