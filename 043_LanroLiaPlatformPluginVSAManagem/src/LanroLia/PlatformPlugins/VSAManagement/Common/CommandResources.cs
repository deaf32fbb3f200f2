/*
 * Holds fixed text for the steps and progress messages that a command reports while it changes
 * network adapter settings and roles.
 */
namespace LanroLia.PlatformPlugins.VSAManagement.Common
{
    internal class CommandResources
    {        
        //predefined steps for commands

        /// <summary>
        /// Command preparing phase
        /// </summary>
        public const string RID_PREPARING = "Preparing";
        /// <summary>
        /// Command finalizing phase
        /// </summary>
        public const string RID_FINALIZING = "Finalizing";
        /// <summary>
        /// Command successfully completed phase
        /// </summary>
        public const string RID_COMPLETED = "Successfully Completed";

        /// <summary>
        /// Start messages come in a general form and a management form, and callers choose the one
        /// that matches the adapter being edited.
        /// </summary>
        public const string RID_CHANGE_NETWORK_ADAPTER_BEGIN = "Start editing a network adapter";
        public const string RID_CHANGING_MANAGEMENT_NETWORK_ADAPTER = "Start editing a management network adapter";
        public const string RID_CHANGING_NETWORK_ADAPTER = "Changing network adapter";

        /// <summary>
        /// Each settings-changed message also has a management variant, which is listed before its
        /// general form.
        /// </summary>
        public const string RID_MANAGEMENT_ADAPTER_SETTINGS_CHANGED = "Management network adapter settings changed";
        public const string RID_NETWORK_ADAPTER_SETTINGS_CHANGED = "Network adapter settings changed";

        /// <summary>
        /// This is step text for assigning an adapter role, with the management variant listed
        /// first, as in the pair above.
        /// </summary>
        public const string RID_SET_MANAGEMNT_NETWORK_ADAPTER_ROLE = "Configuring the management network adapter role";
        public const string RID_SET_NETWORK_ADAPTER_ROLE = "Configuring the network adapter role";

        public const string RID_NETWORK_ADAPTER_CHANGED = "Network adapter changed";        
    }
}
