/*
 * Requested change. A null list skips its step, but the empty defaults still trigger the restart
 * check.
 */
namespace SshManagement
{
    public class SshConfig
    {
        public ServiceStateAction? StateAction { get; set; }

        public IEnumerable<string>? AllowNewUsers { get; set; } = Enumerable.Empty<string>();

        public IEnumerable<string>? ForbidUsers { get; set; } = Enumerable.Empty<string>();
    }
}
