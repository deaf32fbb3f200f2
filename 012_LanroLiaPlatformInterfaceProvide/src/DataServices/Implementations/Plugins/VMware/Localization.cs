/*
 * Maps message identifiers to English format strings and fills them with arguments. The static
 * constructor loads one dictionary from the constants in the nested string class before any lookup
 * can run. GetString picks the table for the current locale; every locale falls back to the
 * English table. It then formats the template with the given arguments. If formatting throws, it
 * returns the bare template. An identifier with no entry comes back as its enum name in brackets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware
{
    internal static class Localization
    {

        /// <summary>
        /// Values run from 100 to 108 in declaration order, as the trailing numbers show. ERROR_F
        /// (1000) has no string, so GetString returns "[ERROR_F]" for it.
        /// </summary>
        public enum MsgID
        {
            WMFS_DATASTORE_CREATION_FAILED  = 100,
            WMFS_DATASTORE_CREATION_FAILED_MSG, //101
            WMFS_NO_ISCSI_INTERFACE_P1_S, //102
            WMFS_NO_MAN_INTERFACE_P1_S, //103

            WMFS_TARGET_VVOL_NOT_CREATED, //104

            WMFS_DCF_TARGET_VVOL_NOT_FOUND, //105

            WMFS_DATASTORE_RESCAN_FAILED_GENERAL, //106
            WMFS_DATASTORE_RESCAN_FAILED_NOT_STARTED, //107

            WMFS_FUNCTIONALITY_IS_NOT_LICENSED, //108
                      ERROR_F = 1000,
        }


        internal enum Locale
        {
            EN = 0,
        }

        

        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        static readonly Dictionary<MsgID, string> _en_locale_strings = new Dictionary<MsgID, string>();
  

        /// <summary>
        /// Only EN exists, and nothing in this class changes this field.
        /// </summary>
        static Locale _current_locale = Locale.EN;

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
        /// Example: GetString(WMFS_NO_ISCSI_INTERFACE_P1_S, "n1") gives "No available network
        /// interface found with role 'ISCSI' from node 'n1'".
        /// </summary>
        public static string GetString(MsgID id, params object[] args)
        {
            Dictionary<MsgID, string> dict = null;
            switch (_current_locale) {
                case Locale.EN:
                    dict = _en_locale_strings;
                    break;
                default:
                    dict = _en_locale_strings;
                    break;
            }
            if (dict.ContainsKey(id))
            {
                try
                {
                    // A template with "{0}" but no arguments makes string.Format throw a
                    // FormatException. An explicit null args array also throws.
                    return string.Format(dict[id], args);
                }
                catch
                {
                    // Every exception falls back to the raw template, so the caller may see a
                    // literal "{0}" in the text.
                    return dict[id];
                }
            }
            // Enum.GetName returns null for a numeric value outside the enum, which gives "[]".
            return "[" + Enum.GetName(id.GetType(), id) + "]";
        }


        /// <summary>
        /// Each "{0}" placeholder here expects exactly one argument in GetString.
        /// </summary>
        static class Msg_EN
        {
            public const string WMFS_DATASTORE_CREATION_FAILED = "VMFS datastore creation failed";
            public const string WMFS_DATASTORE_CREATION_FAILED_MSG = "VMFS datastore creation failed. Error ('{0}')";
            public const string WMFS_NO_ISCSI_INTERFACE_P1_S = "No available network interface found with role 'ISCSI' from node '{0}'";
            public const string WMFS_NO_MAN_INTERFACE_P1_S = "No available network interface found with role 'Management' from node '{0}'";
            public const string WMFS_TARGET_VVOL_NOT_CREATED = "The target virtual volume was not created properly";
            public const string WMFS_DCF_TARGET_VVOL_NOT_FOUND = "Target virtual volume '{0}' was not found";
            public const string WMFS_DATASTORE_RESCAN_FAILED_NOT_STARTED = "Failed to start rescanning datastore. Error ('{0}')";
            public const string WMFS_DATASTORE_RESCAN_FAILED_GENERAL = "Failed to rescan datastore. Error ('{0}')";
            public const string WMFS_FUNCTIONALITY_IS_NOT_LICENSED = "The functionality is not licensed.";

        }

    }
}
