/*
 * Exposes one read-only named string value, such as a platform parameter.
 */
namespace LanroLia.Common.Configuration
{
    public interface IPlatformParameter
    {
        string Value { get; }
        string Name { get; }
    }
}
