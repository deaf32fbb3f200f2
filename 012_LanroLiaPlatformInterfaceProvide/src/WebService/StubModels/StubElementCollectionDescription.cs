/*
 * Describes a named element collection by id, with an access flag that is true unless set
 * otherwise.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.StubModels;

[Serializable]
[DataContract]
public class StubElementCollectionDescription
{
    [DataMember]
    public string CollectionName { get; set; }

    [DataMember]
    public string Id { get; set; }

    [DataMember]
    public bool CanAccess { get; set; } = true;
}
