using System;
using System.Runtime.Serialization;

namespace LanroLia.Library.Utils.Exceptions;

/// <summary>
/// ObjectAlreadyInProgressException is an exception used for business rules
/// that need to block execution because an object is already undergoing
/// processing.
/// </summary>
[Serializable()]
public class ObjectAlreadyInProgressException : Exception
{
    /// <summary>
    /// Gets and sets the Object name reference for the exception.
    /// </summary>
    public string ObjectName { get; set; }

    /// <summary>
    /// Class constructor.
    /// </summary>
    public ObjectAlreadyInProgressException()
    {
    }

    /// <summary>
    /// Class constructor that contains extra information for the exception.
    /// </summary>
    /// <param name="message">Information about the exception <see cref="System.String"/></param>
    public ObjectAlreadyInProgressException(string message) : base(message)
    {
    }

    /// <summary>
    /// The only constructor that sets ObjectName. The other constructors leave it null.
    /// </summary>
    public ObjectAlreadyInProgressException(string message, string objectName) : base(message)
    {
        ObjectName = objectName;
    }

    /// <summary>
    /// Class constructor that contains extra information for the exception and a reference to the inner exception that is the cause of the exception. 
    /// </summary>
    /// <param name="message">Information about the exception.</param>
    /// <param name="inner">The inner exception.</param>
    public ObjectAlreadyInProgressException(string message, Exception inner)
        : base(message, inner)
    {
    }

    /// <summary>
    /// Class constructor used at deserialization operations.
    /// </summary>
    /// <param name="info">State serialization information.</param>
    /// <param name="context">Information about the source.</param>
    protected ObjectAlreadyInProgressException(
        SerializationInfo info,
        StreamingContext context)
    {
    }
}
