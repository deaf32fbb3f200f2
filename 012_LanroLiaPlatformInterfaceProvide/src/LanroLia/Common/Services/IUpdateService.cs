/*
 * Contract that hands out an update token as a string.
 */
namespace LanroLia.Common.Services
{
    public interface IUpdateService
    {
        string GetUpdateToken();
    }
}
