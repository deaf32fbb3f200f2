/*
 * Holds a component's identity and description. ComponentUid wraps a string id that compares
 * case-insensitively, with a hash that agrees with that comparison, so ids that differ only in
 * case match. ComponentInfo is immutable, and its shorter constructors default the type to null
 * and the required flag to true.
 */
using System;

namespace LanroLia.Common.ComponentModel
{
    /// <summary>
    /// The identifier of a platform component.
    /// </summary>
    public sealed class ComponentUid : IEquatable<ComponentUid>
    {
        private readonly string _value;

        public ComponentUid(string value)
        {
            // Null is stored as an empty string, so a uid made from null equals one made from "".
            _value = value ?? string.Empty;
        }

        public bool Equals(ComponentUid other)
        {
            // An ordinal, case-insensitive comparison, so "Abc" equals "ABC"; a null other is
            // never equal.
            return other != null && string.Equals(_value, other._value, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ComponentUid);
        }

        public override int GetHashCode()
        {
            // Uses the same comparer as Equals, so uids that differ only in case share a hash and
            // match as dictionary keys.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(_value);
        }

        public override string ToString()
        {
            return _value;
        }
    }

    /// <summary>
    /// Describes a platform component: its uid, type, name and description.
    /// </summary>
    public class ComponentInfo
    {
        /// <summary>
        /// Leaves the type null and marks the component as required.
        /// </summary>
        public ComponentInfo(string uid, string name, string description)
            : this(uid, null, name, description)
        {
        }

        public ComponentInfo(string uid, string type, string name, string description)
            : this(uid, type, name, description, true)
        {
        }

        public ComponentInfo(string uid, string type, string name, string description, bool isRequired)
        {
            Uid = new ComponentUid(uid);
            Type = type;
            Name = name;
            Description = description;
            IsRequired = isRequired;
        }

        public ComponentUid Uid { get; }

        public string Type { get; }

        public string Name { get; }

        public string Description { get; }

        public bool IsRequired { get; }
    }
}
