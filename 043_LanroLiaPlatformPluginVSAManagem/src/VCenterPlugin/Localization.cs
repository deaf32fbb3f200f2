/*
 * Turns a message ID into display text from an English-only table. The static constructor fills
 * the table once. GetString picks the table for the current locale and formats the stored template
 * with the caller's arguments. It falls back to the raw template when formatting fails, or to the
 * bracketed enum name when no text is registered.
 */
using NLog;


namespace LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin
{
    internal class Localization
    {
        /// <summary>
        /// Values are explicit numbers, and ERROR_F has no entry in the string table, so GetString
        /// returns "[ERROR_F]" for it.
        /// </summary>
        public enum MsgID
        {
            WMFS_DATASTORE_CREATION_FAILED = 100,
            WMFS_DATASTORE_CREATION_FAILED_MSG = 101,
            WMFS_NO_ISCSI_INTERFACE_P1_S = 102,
            WMFS_NO_MAN_INTERFACE_P1_S = 103,
            WMFS_TARGET_VVOL_NOT_CREATED = 104,
            WMFS_DCF_TARGET_VVOL_NOT_FOUND = 105,
            WMFS_DATASTORE_RESCAN_FAILED_GENERAL = 106,
            WMFS_DATASTORE_RESCAN_FAILED_NOT_STARTED = 107,
            WMFS_FUNCTIONALITY_IS_NOT_LICENSED = 108,

            ERROR_F = 1000
        }

        /// <summary>
        /// Filled only by the static constructor; any key missing here falls through to the
        /// bracketed-name result of GetString.
        /// </summary>
        private static readonly Dictionary<MsgID, string> _en_locale_strings = new Dictionary<MsgID, string>();

        private static class Msg_EN
        {
            public const string WMFS_DATASTORE_CREATION_FAILED = "VMFS datastore creation failed";
            public const string WMFS_DATASTORE_CREATION_FAILED_MSG = "VMFS datastore creation failed. Error ('{0}')";
            public const string WMFS_NO_ISCSI_INTERFACE_P1_S =
                "No available network interface found with role 'ISCSI' from node '{0}'";
            public const string WMFS_NO_MAN_INTERFACE_P1_S =
                "No available network interface found with role 'Management' from node '{0}'";
            public const string WMFS_TARGET_VVOL_NOT_CREATED = "The target virtual volume was not created properly";
            public const string WMFS_DCF_TARGET_VVOL_NOT_FOUND = "Target virtual volume '{0}' was not found";
            public const string WMFS_DATASTORE_RESCAN_FAILED_NOT_STARTED =
                "Failed to start rescanning datastore. Error ('{0}')";
            public const string WMFS_DATASTORE_RESCAN_FAILED_GENERAL = "Failed to rescan datastore. Error ('{0}')";
            public const string WMFS_FUNCTIONALITY_IS_NOT_LICENSED = "The functionality is not licensed.";
        }

        internal enum Locale
        {
            EN = 0
        }
        /// <summary>
        /// EN is the only locale, so every lookup uses the English table.
        /// </summary>
        static readonly Locale _current_locale = Locale.EN;

        static Localization()
        {
            _en_locale_strings[MsgID.WMFS_DATASTORE_CREATION_FAILED] = Msg_EN.WMFS_DATASTORE_CREATION_FAILED;
            _en_locale_strings[MsgID.WMFS_NO_ISCSI_INTERFACE_P1_S] = Msg_EN.WMFS_NO_ISCSI_INTERFACE_P1_S;
            _en_locale_strings[MsgID.WMFS_NO_MAN_INTERFACE_P1_S] = Msg_EN.WMFS_NO_MAN_INTERFACE_P1_S;
            _en_locale_strings[MsgID.WMFS_TARGET_VVOL_NOT_CREATED] = Msg_EN.WMFS_TARGET_VVOL_NOT_CREATED;
            _en_locale_strings[MsgID.WMFS_DCF_TARGET_VVOL_NOT_FOUND] = Msg_EN.WMFS_DCF_TARGET_VVOL_NOT_FOUND;
            _en_locale_strings[MsgID.WMFS_DATASTORE_RESCAN_FAILED_NOT_STARTED] = Msg_EN.WMFS_DATASTORE_RESCAN_FAILED_NOT_STARTED;
            _en_locale_strings[MsgID.WMFS_DATASTORE_RESCAN_FAILED_GENERAL] = Msg_EN.WMFS_DATASTORE_RESCAN_FAILED_GENERAL;
            _en_locale_strings[MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG] = Msg_EN.WMFS_DATASTORE_CREATION_FAILED_MSG;
            _en_locale_strings[MsgID.WMFS_FUNCTIONALITY_IS_NOT_LICENSED] = Msg_EN.WMFS_FUNCTIONALITY_IS_NOT_LICENSED;
        }

        /// <summary>
        /// A template with {0} expects at least one argument:
        /// GetString(MsgID.WMFS_DCF_TARGET_VVOL_NOT_FOUND, "vv1") yields "Target virtual volume
        /// 'vv1' was not found".
        /// </summary>
        public static string GetString(MsgID id, params object[] args)
        {
            // Any other locale value also resolves to English, so the switch always yields a
            // table.
            Dictionary<MsgID, string> _l = _current_locale switch
            {
                Locale.EN => _en_locale_strings,
                _ => _en_locale_strings,
            };

            string  result;
            if (_l.ContainsKey(id))
            {
                try
                {
                    result = String.Format(_l[id], args);
                }
                catch
                {
                    // String.Format throws when a placeholder index exceeds the arguments, as when
                    // a {0} template is called with no args; the unformatted template, placeholder
                    // included, is returned instead.
                    result = _l[id];
                }
            }
            else
            {
                // Enum.GetName returns null for a value outside the enum, which gives "[]".
                return "[" + Enum.GetName(typeof(MsgID), id) + "]";
            }
            return result;
        }
    }
}
