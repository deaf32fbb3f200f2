namespace LanroLia.DTO.Annotations
{
    /// <summary>
    /// Specifies the that property must be encrypt its value 
    /// </summary>
    /// <remarks>
    /// This is a kind of replacement for DataMember attribute
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CryptoPropertyAttribute : Attribute
    {
    }
}
