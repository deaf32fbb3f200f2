using System;
using System.Collections.Generic;

namespace LanroLia.Common.Log;

/// <summary>
/// Represents a set of object transformers.
/// </summary>
/// <remarks>
/// An object transformer converts an object to a serializable-to-JSON representation of the object.
/// </remarks>
public class ObjectTransformationProfile : IEnumerable<KeyValuePair<Type, Func<object, object?>>>
{
    /// <summary>
    /// Keyed by exact runtime type; registering a base type does not cover its subclasses when
    /// looked up by GetType().
    /// </summary>
    private readonly Dictionary<Type, Func<object, object?>> _objTransformers = new();

    /// <summary>
    /// Gets a value indicating whether the object transformation profile has transformers.
    /// </summary>
    public bool HasTransformers => _objTransformers.Count > 0;

    /// <summary>
    /// Gets how many transformers this object transformation profile has.
    /// </summary>
    public int TransformersCount => _objTransformers.Count;

    /// <summary>
    /// Adds an object transformer to the profiles.
    /// </summary>
    /// <typeparam name="T">The type that the object transformer transforms.</typeparam>
    /// <param name="transformer">The delegate that does the transformation.</param>
    /// <remarks>
    /// If a transformer for the same type has been registered before, it will be overwritten.
    /// </remarks>
    public void AddTransformer<T>(Func<T, object?> transformer)
    {
        if (transformer == null)
        {
            throw new ArgumentNullException(nameof(transformer));
        }

        // The cast wrapper lets a typed delegate live in the untyped map; a value not assignable
        // to T would throw InvalidCastException here.
        _objTransformers[typeof(T)] = t => transformer((T)t);
    }

    /// <summary>
    /// Tries to add an object transformer to the profiles.
    /// </summary>
    /// <typeparam name="T">The type that the object transformer transforms.</typeparam>
    /// <param name="transformer">The delegate that does the transformation.</param>
    /// <returns>
    /// <value>True</value> if the object transformer is added;
    /// <value>False</value> if a transformer for the same type already exists.
    /// </returns>
    public bool TryAddTransformer<T>(Func<T, object?> transformer)
    {
        if (transformer == null)
        {
            throw new ArgumentNullException(nameof(transformer));
        }

        // Existing entries win here, unlike AddTransformer, which overwrites.
        if (_objTransformers.ContainsKey(typeof(T)))
        {
            return false;
        }

        _objTransformers.Add(typeof(T), t => transformer((T)t));
        return true;
    }

    /// <inheritdoc />
    public IEnumerator<KeyValuePair<Type, Func<object, object?>>> GetEnumerator()
    {
        // Enumerates the live dictionary, so adding transformers while enumerating throws.
        return _objTransformers.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
