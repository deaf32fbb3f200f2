/*
 * Calls Linux-PAM from managed code to check a user's password. A ConversationHandler holds the
 * password. Its HandlePamConversation, wrapped in a PamConv and given to pam_start, is what PAM
 * calls back to obtain the password during authentication. The Pam class keeps that conversation
 * referenced for the current thread until pam_end.
 */
using System;
using System.Runtime.InteropServices;

namespace LanroLia.Utils.Linux.Pam.Interop
{
    /// <summary>
    /// Return codes of Linux-PAM.
    /// </summary>
    public enum PamStatus
    {
        /// <summary>
        /// These values cross the interop boundary as plain ints, so they must stay equal to the
        /// library's return codes.
        /// </summary>
        PAM_SUCCESS = 0,
        PAM_OPEN_ERR = 1,
        PAM_SYMBOL_ERR = 2,
        PAM_SERVICE_ERR = 3,
        PAM_SYSTEM_ERR = 4,
        PAM_BUF_ERR = 5,
        PAM_PERM_DENIED = 6,
        PAM_AUTH_ERR = 7,
        PAM_CRED_INSUFFICIENT = 8,
        PAM_AUTHINFO_UNAVAIL = 9,
        PAM_USER_UNKNOWN = 10,
        PAM_MAXTRIES = 11,
        PAM_NEW_AUTHTOK_REQD = 12,
        PAM_ACCT_EXPIRED = 13,
        PAM_SESSION_ERR = 14,
        PAM_CRED_UNAVAIL = 15,
        PAM_CRED_EXPIRED = 16,
        PAM_CRED_ERR = 17,
        PAM_NO_MODULE_DATA = 18,
        PAM_CONV_ERR = 19,
        PAM_AUTHTOK_ERR = 20,
        PAM_AUTHTOK_RECOVERY_ERR = 21,
        PAM_AUTHTOK_LOCK_BUSY = 22,
        PAM_AUTHTOK_DISABLE_AGING = 23,
        PAM_TRY_AGAIN = 24,
        PAM_IGNORE = 25,
        PAM_ABORT = 26,
        PAM_AUTHTOK_EXPIRED = 27,
        PAM_MODULE_UNKNOWN = 28,
        PAM_BAD_ITEM = 29,
        PAM_CONV_AGAIN = 30,
        PAM_INCOMPLETE = 31
    }

    public static class PamStatusDescriptor
    {
        public static string FormatStatusMessage(PamStatus status)
        {
            // For example, PAM_AUTH_ERR gives "PAM error 7 (PAM_AUTH_ERR).".
            return $"PAM error {(int)status} ({status}).";
        }
    }

    /// <summary>
    /// Answers PAM's questions: a password prompt gets the password.
    /// </summary>
    public delegate PamStatus ConversationCallback(int messageCount, IntPtr messages, out IntPtr responses, IntPtr appData);

    /// <summary>
    /// struct pam_conv.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class PamConv
    {
        /// <summary>
        /// Sequential layout with the callback first matches struct pam_conv: the delegate is
        /// marshaled as a function pointer, followed by the app data pointer.
        /// </summary>
        public ConversationCallback ConversationCallback;
        public IntPtr AppDataPtr;
    }

    public class ConversationHandler
    {
        private const int PAM_PROMPT_ECHO_OFF = 1;
        private const int PAM_PROMPT_ECHO_ON = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct PamMessage
        {
            public int MessageStyle;
            public IntPtr Message;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PamResponse
        {
            public IntPtr Response;
            public int ReturnCode;
        }

        private readonly string _password;

        public ConversationHandler(string password)
        {
            _password = password;
        }

        /// <summary>
        /// Gives the password to every prompt. PAM frees the responses, so they are allocated with malloc.
        /// </summary>
        public PamStatus HandlePamConversation(int messageCount, IntPtr messages, out IntPtr responses, IntPtr appData)
        {
            var responseSize = Marshal.SizeOf<PamResponse>();
            // Allocates one contiguous block with one PamResponse per message. With 16-byte
            // responses on a 64-bit system, 2 messages take 32 bytes and the second response
            // starts at offset 16.
            responses = Marshal.AllocHGlobal(responseSize * messageCount);
            for (var i = 0; i < messageCount; i++)
            {
                // messages is read as an array of pointers, one per pam_message.
                var message = Marshal.PtrToStructure<PamMessage>(Marshal.ReadIntPtr(messages, i * IntPtr.Size));
                var isPrompt = message.MessageStyle == PAM_PROMPT_ECHO_OFF || message.MessageStyle == PAM_PROMPT_ECHO_ON;
                // Information and error messages get a null answer, while a prompt gets a fresh
                // copy of the password, which passes to PAM with the block; false skips freeing
                // old contents because the memory is new.
                Marshal.StructureToPtr(new PamResponse
                {
                    Response = isPrompt ? Marshal.StringToHGlobalAnsi(_password) : IntPtr.Zero,
                    ReturnCode = 0
                }, responses + i * responseSize, false);
            }
            return PamStatus.PAM_SUCCESS;
        }
    }

    /// <summary>
    /// The Linux-PAM calls. The conversation stays referenced from pam_start to pam_end, as PAM calls it back.
    /// </summary>
    public static class Pam
    {
        private const string PamLibrary = "libpam.so.0";

        /// <summary>
        /// Keeps the PamConv, and so its delegate, reachable while PAM may still call the function
        /// pointer made from it. The field is per thread, so pam_end clears only what pam_start set
        /// on that same thread.
        /// </summary>
        [ThreadStatic]
        private static PamConv _conversation;

        public static PamStatus pam_start(string service, string user, PamConv conversation, ref IntPtr pamHandle)
        {
            // Stored before the native call, so the delegate is rooted from the moment PAM first
            // holds its pointer.
            _conversation = conversation;
            return PamStart(service, user, conversation, ref pamHandle);
        }

        public static PamStatus pam_authenticate(IntPtr pamHandle, int flags) => PamAuthenticate(pamHandle, flags);

        public static PamStatus pam_acct_mgmt(IntPtr pamHandle, int flags) => PamAcctMgmt(pamHandle, flags);

        public static PamStatus pam_end(IntPtr pamHandle, PamStatus status)
        {
            try
            {
                return PamEnd(pamHandle, status);
            }
            finally
            {
                // Cleared in finally, so the reference is dropped even when PamEnd throws.
                _conversation = null;
            }
        }

        /// <summary>
        /// pamHandle is passed by reference and receives the new PAM handle.
        /// </summary>
        [DllImport(PamLibrary, EntryPoint = "pam_start")]
        private static extern PamStatus PamStart(string service, string user, PamConv conversation, ref IntPtr pamHandle);

        [DllImport(PamLibrary, EntryPoint = "pam_authenticate")]
        private static extern PamStatus PamAuthenticate(IntPtr pamHandle, int flags);

        [DllImport(PamLibrary, EntryPoint = "pam_acct_mgmt")]
        private static extern PamStatus PamAcctMgmt(IntPtr pamHandle, int flags);

        [DllImport(PamLibrary, EntryPoint = "pam_end")]
        private static extern PamStatus PamEnd(IntPtr pamHandle, PamStatus status);
    }
}
