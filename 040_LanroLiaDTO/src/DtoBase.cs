using System;
using System.Runtime.Serialization;

namespace LanroLia.DTO;

/// <summary>
/// Base class for DTOs.<br/>
/// Serialization includes the <see cref="Uid"/> property
/// and all properties with a <see cref="DataMemberAttribute"/>.
/// </summary>
/// <typeparam name="T">The type of the key.</typeparam>
[DataContract]
public partial class DtoBase<T> : ICloneable
{
    /// <summary>
    /// The unique identifier of the object.
    /// </summary>
    [DataMember]
    public virtual T Uid { get; set; }

    /// <summary>
    /// Parameterless constructor for serialization.
    /// </summary>
    protected DtoBase() { }

    /// <summary>
    /// Creates the object with the given identifier.
    /// </summary>
    /// <param name="uid">The unique identifier of the object.</param>
    protected DtoBase(T uid)
    {
        // Uid is virtual, so this call dispatches to a derived override before the derived
        // constructor body has run; an override must not rely on fields that constructor sets.
        Uid = uid;
    }

    /// <summary>
    /// Clones the object. This is a shallow copy.
    /// </summary>
    /// <returns>A clone of the object.</returns>
    public virtual object Clone() => MemberwiseClone();
}

/// <summary>
/// Base class for DTOs keyed by a string.
/// </summary>
[DataContract]
public abstract class DtoBase : DtoBase<string>
{
    protected DtoBase() { }

    protected DtoBase(string uid) : base(uid) { }
}
