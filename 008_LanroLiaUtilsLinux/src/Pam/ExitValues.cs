/*
 * Holds the exit codes that ErrorHandler checks after account tools run, and the two PAM client
 * choices that SettingsProvider reads from settings.
 */
namespace LanroLia.Utils.Linux.Pam
{
    // https://linux.die.net/man/8/exitvalues
    internal enum ExitValues : int
    {
        Success = 0,
        CantUpdatePasswordFile = 1,
        InvalidCommandSyntax = 2,
        InvalidArgumentOption = 3,
        UsernameAlreadyInUse = 9,
    }

    internal enum PamClientType
    {
        System = 0,
        Python = 1
    }
}
