/*
 * Supplies the host name as a plain string through one method.
 */
namespace AccountProvider
{
    public interface IHostDataProvider
    {
        string GetHostName();
    }
}
