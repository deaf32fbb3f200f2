/*
 * States that SecondaryIndex parses from an index's state property.
 */
namespace LanroLia.Performance.Client;

public enum SecondaryIndexState
{
    WriteOnly,
    ReadWrite,
}
