/*
 * Plain data holder for one account; nothing in it fills or checks the values.
 */
namespace LanroLia.Utils.Linux.Pam.Interop
{
    /// <summary>
    /// A system account as lslogins reports it.
    /// </summary>
    public class AccountInfo
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public int UserID { get; set; }
        public int GroupID { get; set; }
        public string HomeDir { get; set; }
        public string ShellProgram { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string RealName { get; set; }
    }
}
