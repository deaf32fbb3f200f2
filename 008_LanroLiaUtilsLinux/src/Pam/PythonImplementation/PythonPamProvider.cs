/*
 * Checks a user's password by running a Python script stored beside the executing assembly.
 * Base64-encoded credentials go to the script's input, and its verdict is read from its output.
 * The constructor finds the folder once, and each Authenticate call runs the script anew.
 */
using System.IO;
using NLog;
using LanroLia.Utils.Linux.Pam.Interop;

namespace LanroLia.Utils.Linux.Pam.PythonImplementation
{
    internal class PythonPamProvider : IPamProvider
    {
        private const string _executeScriptName = "pam_auth.py";
        private const int _successfullyCode = 0;
        private const string _successfullyAuthKey = "True";
        private string _scriptsPath;

        public PythonPamProvider()
        {
            _scriptsPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }


        public bool Authenticate(string user, string password, out string errorMessage)
        {
            // With no assembly folder, the script path stays relative to the working directory.
            string scriptPath = string.IsNullOrEmpty(_scriptsPath) ? string.Empty : $"{_scriptsPath}{Path.DirectorySeparatorChar}";

            // The user and the password go to the script on its standard input, so they are in no process's arguments.
            var shell = new ShellCommand(Path.Combine(scriptPath, "PAM", "PythonImplementation", "Scripts", _executeScriptName), null);
            // Base64 output has no newline, so neither value can split the two lines the script
            // reads.
            shell.AddInput($"{Base64Helpers.Base64Encode(user)}\n{Base64Helpers.Base64Encode(password)}\n");
            shell.Execute();
            var result = shell.Output.TrimEnd('\n');
            var exitCode = shell.ExitCode;
            errorMessage = shell.Error;

            // Success needs a zero exit code and output exactly "True" once trailing newlines are
            // trimmed.
            if (exitCode == _successfullyCode)
            {
                return result == _successfullyAuthKey;
            }
            return false;
        }
    }
}
