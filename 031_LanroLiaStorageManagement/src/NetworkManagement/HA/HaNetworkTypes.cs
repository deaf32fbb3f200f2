/*
 * Declares two empty classes that carry no members.
 */
namespace LanroLia.Storage.Management.NetworkManagement.HA
{
    public class DtoApplianceInfo
    {
    }

    public class ValidationTransaction
    {
    }
}
