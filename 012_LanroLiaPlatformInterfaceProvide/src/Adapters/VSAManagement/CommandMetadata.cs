/*
 * Holds the caller identity and a set of named string parameters that travel with a command, keyed
 * by parameter name. The factories build an instance from a session context's user, either from a
 * ready key/value map or from an action type plus optional entity details. CloneMetadata copies
 * another metadata but gives the copy a new Uid. After creation, the Try methods add, change or
 * read parameters, and GetDto turns the instance into a transfer object.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using UserManagement.DTO;
using LanroLia.Common.Authentication;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Utils;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;

/// <summary>
/// Metadata for command actions
/// </summary>
public class CommandMetadata : ICommandMetadata
{
    /// <summary>
    /// Used as CallerName by both factories when the session has no user or the user has no name.
    /// </summary>
    private const string UnknownUserName = "Unknown User";

    /// <summary>
    /// Set once per instance: the private constructor assigns a new GUID string, and CloneMetadata
    /// assigns another one, so a clone never shares the source's Uid.
    /// </summary>
    public string Uid { get; protected set; }
    public CallerId CallerID { get; protected set; }
    public string CallerName { get; protected set; }
    public string CallerRole { get; protected set; }
    public string CallerHost { get; protected set; }
    public bool ReturnReference { get; protected set; }

    /// <summary>
    /// Each value keeps its own key as its Name, so MetadataCollection and GetDto can be rebuilt
    /// from the values alone.
    /// </summary>
    private Dictionary<string, DtoNamedParameter> _metadataCollecton = new Dictionary<string, DtoNamedParameter>();

    /// <summary>
    /// Private, so instances come only from the static factories, and each one starts with a new
    /// Uid.
    /// </summary>
    private CommandMetadata()
    {
        Uid = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Creates metadata 
    /// </summary>
    /// <param name="metadataCollection">Collection of key and values</param>
    /// <param name="sessionContext">Rest API session context</param>
    /// <param name="returnReference">Return reference on command</param>
    /// <returns></returns>
    public static CommandMetadata CreateMetadata(IReadOnlyDictionary<string, string> metadataCollection, SessionContext sessionContext, bool returnReference = true)
    {
        // sessionContext itself must not be null because it is dereferenced, but its User may be.
        // A null metadataCollection gives an empty dictionary, so the Try methods and GetDto can
        // use the dictionary without a null check.
        return new CommandMetadata
               {
                   _metadataCollecton = metadataCollection != null ? metadataCollection.ToDictionary(k => k.Key, v => new DtoNamedParameter(v.Key, v.Value)) : new Dictionary<string, DtoNamedParameter>(),
                   CallerID = new CallerId(sessionContext.User),
                   CallerName = sessionContext.User?.Name ?? GetUnknownUserName(),
                   CallerRole = sessionContext.User?.Role,
                   CallerHost = sessionContext.User?.HostName, 
                   ReturnReference = returnReference
               };
    }

    /// <summary>
    /// Creates metadata 
    /// </summary>
    /// <param name="sessionContext">Rest API session context</param>
    /// <param name="actionType">Action type</param>
    /// <param name="entityInfo">Information about entity</param>
    /// <param name="returnReference">Return reference on command</param>
    /// <returns></returns>
    public static CommandMetadata CreateMetadata(SessionContext sessionContext, string actionType, VSACommandMetadata.EntityDescriptor? entityInfo = null, bool returnReference = true)
    {
        // The keys are fixed names added once each, so Add cannot meet a duplicate here.
        var metadataCollection = new Dictionary<string, string>();
        
        // An empty or null actionType leaves out "action_type", although it is still passed to
        // GetActionType below when entity details are given.
        if (!string.IsNullOrEmpty(actionType))
            metadataCollection.Add("action_type", actionType);

        // The four entity keys are added together or not at all. For example, with actionType
        // "create" and no entityInfo, the collection holds only "action_type".
        if (entityInfo != null)
        {
            metadataCollection.Add("entity_id", entityInfo?.EntityId);
            metadataCollection.Add("entity_type_info", entityInfo?.EntityTypeInfo.GetPropertyNameKey());
            metadataCollection.Add("entity_name", entityInfo?.EntityName);
            metadataCollection.Add("type_info", VSACommandMetadataActionsInfo.GetActionType(actionType));
        }

        return new CommandMetadata
               {
                   CallerID = new CallerId(sessionContext.User),
                   CallerName = sessionContext.User?.Name ?? GetUnknownUserName(),
                   CallerHost = sessionContext.User?.HostName,
                   CallerRole = sessionContext.User?.Role,
                   _metadataCollecton = metadataCollection != null ? metadataCollection.ToDictionary(k => k.Key, v => new DtoNamedParameter(v.Key, v.Value)) : null,  
                   ReturnReference = returnReference
               };
    }

    /// <summary>
    /// Clone metadata
    /// </summary>
    /// <param name="metadata">Source for cloning</param>
    /// <returns></returns>
    public static ICommandMetadata CloneMetadata(ICommandMetadata metadata)
    {
        // The parameters are read through the source's MetadataCollection and rebuilt as new
        // DtoNamedParameter objects. If that collection is null, the clone's dictionary is null
        // too.
        return new CommandMetadata
        {
            _metadataCollecton = metadata.MetadataCollection?.ToDictionary(k => k.Key, v => new DtoNamedParameter(v.Key, v.Value)),
            Uid = Guid.NewGuid().ToString(),
            CallerID = metadata.CallerID,
            CallerName = metadata.CallerName,
            CallerRole = metadata.CallerRole,
            CallerHost = metadata.CallerHost,
            ReturnReference = metadata.ReturnReference
        };
    }

    /// <summary>
    /// Get unknown user name
    /// </summary>
    public static string GetUnknownUserName() => UnknownUserName;

    /// <summary>
    /// Get data from Metadata Dictionary
    /// </summary>
    public DtoCommandMetadata GetDto()
    {
        // Only Uid, the caller id as a string, CallerName and the parameter list are carried over.
        // CallerRole, CallerHost and ReturnReference are not part of the DTO.
        return new DtoCommandMetadata
               {
                   Uid = Uid,
                   CallerId = CallerID.ToString(),
                   CallerName = CallerName,
                   MetadataCollection = _metadataCollecton.Values.ToList()
               };
    }

    /// <summary>
    /// Try to add item in dictionary
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool TryAddData(string key, string value)
    {
        // Returns false and keeps the stored value when the key already exists. Use TryChangeData
        // to overwrite.
        return _metadataCollecton.TryAdd(key, new DtoNamedParameter(key, value));
    }

    /// <summary>
    /// Try to change value in dictionary
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool TryChangeData(string key, string value)
    {
        // A missing key makes the indexer throw KeyNotFoundException, and the catch turns that
        // into a false result. No entry is added.
        try
        {
            var item = _metadataCollecton[key];
            item.Value = value;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Try to get item from dictionary
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool TryGetData(string key, out string value)
    {
        if (_metadataCollecton.TryGetValue(key, out var item))
        {
            value = item.Value;
            return true;
        }

        // On a miss, the out value is string.Empty rather than null.
        value = string.Empty;
        return false;
    }

    /// <summary>
    /// A new dictionary is built on each read, keyed by each parameter's Name, so changes a caller
    /// makes to it do not reach this instance.
    /// </summary>
    public IReadOnlyDictionary<string, string> MetadataCollection => _metadataCollecton.Values.ToDictionary(k => k.Name, v => v.Value);

}
