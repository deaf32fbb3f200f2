namespace UserManagement.DTO
{
    /// <summary>
    /// A user known to the platform: its id, its name and the system it comes from.
    /// </summary>
    public interface IUserIdentity
    {
        string Id { get; }

        string Name { get; }

        string OriginSystem { get; }
    }

    /// <summary>
    /// A user identity whose id has the given type.
    /// </summary>
    public interface IUserIdentity<out T> : IUserIdentity
    {
        new T Id { get; }
    }
}
