/*
 * Manages local Linux accounts by running shell tools and checking passwords through PAM.
 * PamUtilsManager picks one IPamProvider from SettingsProvider when it is constructed. It uses
 * that provider before returning account data and before the checked password change. Account data
 * comes from lslogins export output, which is parsed into key/value pairs and then into
 * AccountInfo. The full name and email in AccountInfo come from the GECOS comment that AddUser,
 * ChangeEmail and ChangeFullName write. Values placed into bash commands pass through
 * QuoteArgument or EscapeLinuxString first.
 */
using NLog;
using LanroLia.Utils.Linux.Pam.Interop;
using LanroLia.Utils.Linux.Pam.PythonImplementation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace LanroLia.Utils.Linux.Pam
{

    /// <summary>
    /// Maps process exit codes to a success check and an exception. Only code 9
    /// (UsernameAlreadyInUse) gets its own exception type, and every other code becomes
    /// InvalidOperationException.
    /// </summary>
    public class ErrorHandler
    {
        /// <summary>
        /// Check if exit code is success
        /// </summary>
        /// <param name="exitCode"></param>
        /// <returns>true - process success finished, else false</returns>
        public static bool IsSuccessfully(int exitCode)
        {
            return exitCode == (int)ExitValues.Success;
        }

        /// <summary>
        /// Returns right exception by exit code
        /// </summary>
        /// <param name="exitCode"></param>
        /// <param name="errorMessage"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static Exception GetException(int exitCode, string errorMessage, string username)
        {
            switch (exitCode)
            {
                case (int)ExitValues.UsernameAlreadyInUse:
                    return new UsernameInUseException(username, errorMessage);
                default:
                    return new InvalidOperationException(errorMessage);
            }
        }
    }

    public class UsernameInUseException : Exception
    {
        /// <summary>
        /// Holds the name given to GetException, kept apart from the tool's message text.
        /// </summary>
        public readonly string Username;

        public UsernameInUseException(string username, string message) : base(message)
        {
            Username = username;
        }
    }

    /// <summary>
    /// Checks a password through native PAM calls in the order pam_start, pam_authenticate,
    /// pam_acct_mgmt. It stops at the first status other than success and returns that status's
    /// formatted text in errorMessage.
    /// </summary>
    internal class PamProvider : IPamProvider
    {
        private const string PamServiceName = "passwd";

        public bool Authenticate(string user, string password, out string errorMessage)
        {
            errorMessage = string.Empty;
            var pamReturn = PamStatus.PAM_SUCCESS;
            // The handler is built around the password, and PAM obtains the password by calling
            // the conversation callback set just below.
            var conversationHandler = new ConversationHandler(password);

            var pamHandle = IntPtr.Zero;
            var pamConversation = new PamConv();
            pamConversation.ConversationCallback = conversationHandler.HandlePamConversation;

            try
            {
                // This is an exact, case-sensitive match. Root is refused before PAM is started,
                // with the permission-denied status text.
                if (user == "root")
                {
                    errorMessage = PamStatusDescriptor.FormatStatusMessage(PamStatus.PAM_PERM_DENIED);
                    return false;
                }
                

                // The service name "passwd" selects which PAM configuration stack is applied to
                // this user.
                pamReturn = Interop.Pam.pam_start(PamServiceName, user, pamConversation, ref pamHandle);
                if (pamReturn != PamStatus.PAM_SUCCESS)//0
                {
                    errorMessage = PamStatusDescriptor.FormatStatusMessage(pamReturn);
                    return false;
                }
                pamReturn = Interop.Pam.pam_authenticate(pamHandle, 0);
                if (pamReturn != PamStatus.PAM_SUCCESS)//0
                {
                    errorMessage = PamStatusDescriptor.FormatStatusMessage(pamReturn);
                    return false;
                }
                // This runs only after the password check passes. pam_acct_mgmt then decides
                // whether the account itself may be used, for example that it is not expired.
                pamReturn = Interop.Pam.pam_acct_mgmt(pamHandle, 0);
                if (pamReturn != PamStatus.PAM_SUCCESS)//0
                {
                    errorMessage = PamStatusDescriptor.FormatStatusMessage(pamReturn);
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // This runs on every exit path and passes the last status, so PAM modules see how
                // the transaction ended. The value it returns is not read afterwards.
                pamReturn = Interop.Pam.pam_end(pamHandle, pamReturn);
            }

            return true;
        }
    }

    public class PamUtilsManager : Singleton<PamUtilsManager>
    {
        private const string PamServiceName = "passwd";

        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private SettingsProvider _settingsProvider;

        /// <summary>
        /// The provider is chosen once in the constructor. It is shared by AuthenticateUser and by
        /// the ChangeUserPassword overload that verifies the old password.
        /// </summary>
        private IPamProvider _pamProvider;

        private PamUtilsManager()
        {
            _settingsProvider = SettingsProvider.GetInstance();
            // PamClientType.System selects the native PamProvider, and any other value (Python)
            // selects PythonPamProvider.
            _pamProvider = _settingsProvider.PamClient == PamClientType.System ? new PamProvider() : new PythonPamProvider();
        }

        /// <summary>
        /// Get linux system info about user
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public AccountInfo GetUserInfo(string username)
        {
            if (string.IsNullOrEmpty(username))
                return null;

            string parameters = $"user,uid,gid,homedir,shell,gecos,pwd-empty";
            // -u limits output to user accounts, -e prints each account as NAME="value" pairs for
            // GetDataCollection, -o picks the columns and -l narrows the output to this one login.
            var result = BashToShellAdapter.ExecuteCommandErrorCheck($"lslogins -u -e -o", out var exitCode, out var errorMessage, parameters, "-l", username);
            // A non-zero exit is logged and reported as null, the same result as empty output
            // below.
            if (exitCode != 0)
            {
                _logger.Error($"[PAM] GetUserInfo: {username}, errorMessage: {errorMessage}, exitCode: {exitCode}");
                return null;
            }

            if (string.IsNullOrEmpty(result))
            {
                _logger.Info("User '" + username + "' not found.");
                return null;
            }

            var accountInfo = ParseAccountInfo(result);

            return accountInfo;
        }

        private Dictionary<string, string>? GetUserAdditionalInfo(string accountComment)
        {
            _logger.Info("[PAM] GetUserAdditionalInfo data: " + accountComment);
            return GetAccountInfoFields(accountComment);
        }

        /// <summary>
        /// Get all linux users info
        /// </summary>
        /// <returns></returns>
        public IEnumerable<AccountInfo> GetUsersInfo()
        {
            var usersInfo = new List<AccountInfo>();
            // Uses the same columns as GetUserInfo but without -l, so every user account comes
            // back, one line per account.
            var rawData = BashToShellAdapter.ExecuteCommandErrorCheck($"lslogins -u -e -o", out var exitCode, out var errorMessage, "user,uid,gid,homedir,shell,gecos,pwd-empty");
            if (exitCode != 0)
            {
                _logger.Error("[PAM] GetUsersInfo errorMessage: " + errorMessage);
                // Failure yields null rather than an empty list, so callers must test for null.
                return null;
            }

            var rawUsersData = rawData.Split('\n');
            foreach (var rawUserData in rawUsersData)
            {
                var accountInfo = ParseAccountInfo(rawUserData);
                // UIDs below 1000 are the usual range for system accounts, so only regular
                // accounts are kept.
                if (accountInfo != null && accountInfo.UserID >= 1000)
                    usersInfo.Add(accountInfo);
            }

            return usersInfo;
        }

        /// <summary>
        /// rawData must hold all seven columns. A missing key makes the indexer throw
        /// KeyNotFoundException, and a non-numeric uid or gid makes int.Parse throw. Email and full
        /// name come from the GECOS comment, and FullName and RealName both receive the same
        /// decoded value.
        /// </summary>
        private AccountInfo ParseAccountInfo(string rawData)
        {
            var accountInfoFields = GetDataCollection(rawData);
            var accountCommentFields = GetUserAdditionalInfo(accountInfoFields["gecos"]);
            var fullName = DecodeFullName(accountCommentFields.GetValueOrDefault("fullname"));
            var accountInfo = new AccountInfo
            {
                Username = accountInfoFields["user"],
                Password = accountInfoFields["pwd-empty"],
                UserID = int.Parse(accountInfoFields["uid"]),
                GroupID = int.Parse(accountInfoFields["gid"]),
                HomeDir = accountInfoFields["homedir"],
                ShellProgram = accountInfoFields["shell"],
                Email = accountCommentFields.GetValueOrDefault("email"),
                FullName = fullName,
                RealName = fullName
            };
            return accountInfo;
        }

        /// <summary>
        /// Text without a backslash is returned unchanged. Otherwise bash echo -e expands the
        /// backslash escapes in the single-quoted text, so a literal \t becomes a tab. Trim then
        /// drops the newline echo adds, along with any edge whitespace. A null input skips the
        /// early return and is echoed as an empty quoted string.
        /// </summary>
        private string? DecodeFullName(string? input)
        {
            if (input?.Contains("\\") == false)
                return input;

            var result = BashToShellAdapter.ExecuteBashCommandErrorCheck($"echo -e {QuoteArgument(input)}", out var exitCode, out var errorMessage);
            if (exitCode != 0)
            {
                _logger.Error("[PAM] DecodeFullName: " + errorMessage);
                return null;
            }

            return result.Trim();
        }

        private Dictionary<string, string> GetDataCollection(string rawData)
        {
            // Group 1 is the key, made of word characters, '|' or '-' (as in pwd-empty), and group
            // 2 is the text up to the next double quote. Example: USER="u1" UID="1000" gives
            // user→u1 and uid→1000.
            var regex = new Regex("([\\w|-]+)=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            var matches = regex.Matches(rawData);

            var collection = new Dictionary<string, string>();
            foreach (Match match in matches)
            {
                // Keys are lower-cased so the uppercase lslogins headers match the lowercase
                // lookups in ParseAccountInfo.
                var name = match.Groups["1"].Value.ToLower();
                var value = match.Groups["2"].Value;

                // Add throws on a repeated key, so a line may hold each column only once.
                collection.Add(name, value);
            }

            return collection;
        }

        /// <summary>
        /// Add user to linux system
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="fullname"></param>
        /// <param name="email"></param>
        public void AddUser(string username, string password, string fullname, string email)
        {
            // The command hashes the password with openssl passwd -6 (SHA-512 crypt) for useradd
            // -p. It creates the home directory (-m) and a group with the same name (-U). It
            // writes the GECOS as fullname,,,,email=value, the layout GetAccountInfoFields parses
            // back. EscapeLinuxString turns the password into one bash word with nothing expanded.
            var escapedPassword = EscapeLinuxString(password);

            // The script goes to bash on its standard input, so the password is in no process's arguments.
            var shell = ShellHelper.CreateBashCommand(
                $"useradd -m -s /bin/bash -p $(printf '%s\\n' { escapedPassword } | openssl passwd -6 -stdin) -c {QuoteArgument($"{fullname},,,,email={email}")} {QuoteArgument(username)} -U",
                System.Threading.Timeout.InfiniteTimeSpan, false, false).Execute();
            int exitCode = shell.ExitCode;
            string errorMessage = shell.Error;

            // A non-zero exit becomes UsernameInUseException for code 9 and
            // InvalidOperationException for any other code, carrying the tool's error output.
            if (!ErrorHandler.IsSuccessfully(exitCode))
            {
                ThrowException(exitCode, errorMessage, username);
            }
        }

        /// <summary>
        /// Authenticate AD(PAM) user
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public AccountInfo? AuthenticateUser(string username, string password, out string errorMessage)
        {
            // On failure, the provider's message comes back through errorMessage and no lookup
            // runs. On success, the result is whatever GetUserInfo returns, which can itself be
            // null.
            var isSuccess = _pamProvider.Authenticate(username, password, out errorMessage);
            return isSuccess ? GetUserInfo(username) : null;
        }


        /// <summary>
        /// Change user password
        /// </summary>
        /// <param name="username"></param>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public void ChangeUserPassword(string username, string? oldPassword, string newPassword)
        {
            if (string.IsNullOrWhiteSpace(username))
                throw new ArgumentException("Username is null or empty.", nameof(username));
            username = username.Trim();

            if (username == "root")
                throw new ArgumentException("Username 'root' is not allowed.", nameof(username));

            // This test runs before the blank check, so two null passwords count as a match and
            // are rejected with this message.
            if (oldPassword == newPassword)
                throw new ArgumentException("New password and old password match.", nameof(newPassword));

            if (string.IsNullOrWhiteSpace(newPassword))
                throw new ArgumentException("New password is null or empty.", nameof(newPassword));

            // The old password is verified through PAM first. If that fails, its message becomes
            // the exception text and passwd never runs.
            if (!_pamProvider.Authenticate(username, oldPassword, out string authenticateErrorMessage))
                throw new InvalidOperationException(authenticateErrorMessage);

            var escapedPassword = EscapeLinuxString(newPassword);
            // passwd reads the new password and its confirmation from the two lines that printf
            // writes.
            BashToShellAdapter.ExecuteBashCommand($"printf '%s\\n' {escapedPassword} {escapedPassword} | passwd {QuoteArgument(username)}", out var exitCode, out var errorMessage);

            if (!ErrorHandler.IsSuccessfully(exitCode))
            {
                throw new InvalidOperationException(errorMessage);
            }
        }

        /// <summary>
        /// Change user password
        /// </summary>
        /// <param name="username"></param>
        /// <param name="newPassword"></param>
        [Obsolete]
        public void ChangeUserPassword(string username, string newPassword)
        {
            // Runs the same checks and passwd call as the overload above, but without the old/new
            // comparison or PAM verification.
            if (string.IsNullOrWhiteSpace(username))
                throw new ArgumentException("Username is null or empty.", nameof(username));
            username = username.Trim();

            if (username == "root")
                throw new ArgumentException("Username 'root' is not allowed.", nameof(username));

            if (string.IsNullOrWhiteSpace(newPassword))
                throw new ArgumentException("New password is null or empty.", nameof(newPassword));


            var escapedPassword = EscapeLinuxString(newPassword);
            BashToShellAdapter.ExecuteBashCommand($"printf '%s\\n' {escapedPassword} {escapedPassword} | passwd {QuoteArgument(username)}", out var exitCode, out var errorMessage);

            if (!ErrorHandler.IsSuccessfully(exitCode))
            {
                throw new InvalidOperationException(errorMessage);
            }
        }

        /// <summary>
        /// Change user email
        /// </summary>
        /// <param name="username"></param>
        /// <param name="newEmail"></param>
        public void ChangeEmail(string username, string newEmail)
        {
            // chfn -o replaces the whole GECOS "other" field with key=value pairs joined by ';'.
            // With the single entry here, the field becomes for example email=x, which is the text
            // GetAccountInfoFields reads after the fourth comma. Any other keys stored there are
            // overwritten.
            var userInfo = new Dictionary<string, string>
            {
                ["email"] = newEmail,
            };
            BashToShellAdapter.ExecuteBashCommand("chfn -o " + QuoteArgument(string.Join(";", userInfo.Select(f => $"{f.Key}={f.Value}").ToArray())) + " " + QuoteArgument(username));
        }

        /// <summary>
        /// Change user full name
        /// </summary>
        /// <param name="username"></param>
        /// <param name="newFullName"></param>
        public void ChangeFullName(string username, string newFullName)
        {
            // chfn -f sets only the GECOS text before the first comma, which GetAccountInfoFields
            // returns as fullname.
            BashToShellAdapter.ExecuteBashCommand("chfn -f " + QuoteArgument(newFullName) + " " + QuoteArgument(username));
        }

        /// <summary>
        /// Markup string for terminal command value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string EscapeLinuxString(string value)
        {
            // Each character is wrapped in its own single quotes, and a single quote itself is
            // written inside double quotes; bash joins the pieces into one word. Example: a'b
            // becomes 'a'"'"'b'. An empty value yields an empty string, which adds no word at all.
            var builder = new StringBuilder();

            foreach (var chars in value)
            {
                if (chars == '\'')
                    builder.Append("\"'\"");
                else
                    builder.Append($"\'{chars}\'");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Wrap value as a single quoted terminal command argument
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string QuoteArgument(string? value)
        {
            // Each inner quote closes the quoting, is emitted inside double quotes, and reopens
            // the quoting, so O'Neil becomes 'O'"'"'Neil'. Null is treated as empty, giving ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\"'\"'") + "'";
        }

        private Dictionary<string, string>? GetAccountInfoFields(string? accountComment)
        {
            // Collects the index of every comma. A null comment gives null here and falls through
            // to the empty result.
            var commaIndexes = accountComment?.Select((b, i) => b.Equals(',') ? i : -1).Where(i => i != -1).ToArray();
            // The GECOS layout is name,room,work phone,home phone,other. With at least four
            // commas, the name is the text before the first comma and the other field is
            // everything after the fourth. Example: Name,,,,email=x has commas at 4 to 7, giving
            // fullname Name and email x. Fewer commas give an empty dictionary, so both name and
            // email come out null.
            if (commaIndexes is { Length: >= 4 })
            {
                var fullName = accountComment.Substring(0, commaIndexes[0]);
                var fields = accountComment.Substring(commaIndexes[3] + 1, accountComment.Length - 1 - commaIndexes[3]);
                return new Dictionary<string, string>
                {
                    ["fullname"] = fullName,
                    ["email"] = FieldParse(fields, ';')?.GetValueOrDefault("email"),
                };
            }

            return new Dictionary<string, string>();
        }

        private Dictionary<string, string> FieldParse(string fieldData, char delemiter = ';')
        {
            try
            {
                if (string.IsNullOrEmpty(fieldData))
                    return new Dictionary<string, string>();
                // Only pieces containing '=' are kept. Each piece is split on every '=' and only
                // the first two parts are used, so a=b=c gives key a and value b. A repeated key
                // makes ToDictionary throw, and the catch turns that into an empty dictionary.
                var items = fieldData.Split(delemiter)
                    .Where(f => f.Contains('='))
                    .Select(x => x.Split('='))
                    .ToDictionary(k => k[0], v => v[1]);

                return items;
            }
            catch
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Always throws the exception that ErrorHandler.GetException picks for the exit code.
        /// </summary>
        private void ThrowException(int exitCode, string errorMessage, string username) => throw ErrorHandler.GetException(exitCode, errorMessage, username);
    }
}
