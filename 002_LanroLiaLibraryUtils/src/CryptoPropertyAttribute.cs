using System;

namespace LanroLia.Utils
{
    /// <summary>
    /// Attribute for CryptoHelper. Add this to any properties or fields of type string.
    /// If this attribute is not set, any encryption and decryption actions will be ignored for those
    /// corresponding elements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CryptoPropertyAttribute : Attribute
    {
    }
}
