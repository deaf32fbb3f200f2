using AccountProvider.Models;

namespace AccountProvider
{
    /// <summary>
    /// A source of platform users (<see cref="User"/>).
    /// </summary>
    public interface IUserDataProvider : IUserDataProvider<User>
    {
    }

    /// <summary>
    /// An account provider of platform users; the vCenter, Windows and Linux providers implement it.
    /// </summary>
    public interface IAccountProvider : IAccountProvider<User>, IUserDataProvider
    {
    }
}
