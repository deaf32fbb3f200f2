/*
 * Defines the exceptions raised by the local bash executor: an abstract base and three sealed
 * kinds, for a failed run, a non-zero exit and a timeout. Each kind with a formatting constructor
 * or factory builds its Message from a fixed template and keeps the pieces as properties where it
 * has them. Sharing the base lets the executor's catch filter let these through without wrapping
 * them a second time.
 */
using System;
using System.Runtime.Serialization;


namespace Spdk.Client.CommandExecutor.Bash
{
    /// <summary>
    /// Serializable together with the protected SerializationInfo constructor in each class keeps
    /// these types usable with runtime serialization.
    /// </summary>
    [Serializable]
    public abstract class BashHelperException : Exception
    {
        public BashHelperException()
        {
        }

        public BashHelperException(string message) : base(message)
        {
        }

        public BashHelperException(
            string message,
            Exception inner) : base(message, inner)
        {
        }

        protected BashHelperException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public sealed class BashExecuteCommandException : BashHelperException
    {
        private static readonly string DefaultMessage = "Failed to execute command [Command='{0}',Message='{1}'].";

        public BashExecuteCommandException()
        {
        }

        public BashExecuteCommandException(string message) : base(message)
        {
        }

        public BashExecuteCommandException(
            string message,
            Exception inner) : base(message, inner)
        {
        }

        protected BashExecuteCommandException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Only the original exception's Message is copied into the text, and the new exception has
        /// no InnerException. For example, command "ls" with message "boom" gives "Failed to
        /// execute command [Command='ls',Message='boom']."
        /// </summary>
        public static BashExecuteCommandException WrapException(
            Exception original,
            string command)
        {
            return new BashExecuteCommandException(FormatMessage(command, original));
        }

        private static string FormatMessage(string command, Exception original)
        {
            // A null original leaves the Message slot empty, since string.Format renders null
            // arguments as empty text.
            return string.Format(DefaultMessage, command, original?.Message);
        }

    }

    [Serializable]
    public sealed class BashCommandException : BashHelperException
    {

        private static readonly string DefaultMessage = "Bash command failed [Command:'{0}',ErrorMessage:'{1}',ExitCode:'{2}'].";

        public string Command { get; }
        public string BashMessage { get; }
        public int BashExitCode { get; }

        public BashCommandException()
        {
        }

        /// <summary>
        /// Only this constructor fills Command, BashMessage and BashExitCode. With the other
        /// constructors they stay null and 0.
        /// </summary>
        public BashCommandException(
            string command,
            string bashMessage,
            int bashExitCode) : base(FormatMessage(command, bashMessage, bashExitCode))
        {
            Command = command;
            BashMessage = bashMessage;
            BashExitCode = bashExitCode;
        }

        public BashCommandException(string message) : base(message)
        {
        }

        public BashCommandException(
            string message,
            Exception inner) : base(message, inner)
        {
        }

        protected BashCommandException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }

        private static string FormatMessage(string command, string bashMessage, int bashExitCode)
        {
            return string.Format(DefaultMessage, command, bashMessage, bashExitCode.ToString());
        }
    }

    [Serializable]
    public sealed class BashCommandTimeoutException : BashHelperException
    {
        private static readonly string DefaultMessage = "Bash command failed due to timeout [Command:'{0}',TimeoutInMs:'{1}'].";

        public string Command { get; }
        public TimeSpan Timeout { get; }


        public BashCommandTimeoutException()
        {
        }

        /// <summary>
        /// Only this constructor sets Command and Timeout; with the others they keep their
        /// defaults.
        /// </summary>
        public BashCommandTimeoutException(string command, TimeSpan timeout)
            : base(FormatMessage(command, timeout))
        {
            Command = command;
            Timeout = timeout;
        }

        public BashCommandTimeoutException(string message) : base(message)
        {
        }

        public BashCommandTimeoutException(
            string message,
            Exception inner) : base(message, inner)
        {
        }

        protected BashCommandTimeoutException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }

        private static string FormatMessage(string command, TimeSpan timeout)
        {
            // The slot is filled with whole milliseconds, so a 30-second TimeSpan prints
            // TimeoutInMs:'30000'; the int cast drops any fraction of a millisecond.
            return string.Format(DefaultMessage, command, ((int) timeout.TotalMilliseconds).ToString());
        }
    }
}
