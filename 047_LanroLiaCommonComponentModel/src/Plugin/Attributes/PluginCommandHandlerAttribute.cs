using System;

namespace LanroLia.Common.ComponentModel.Plugin.Attributes
{
    /// <summary>
    /// Marks a plugin method as the handler of a command; without a command name the method name is the command name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PluginCommandHandlerAttribute : Attribute
    {
        public PluginCommandHandlerAttribute(string commandName, string resourceName, bool resourceChangeMode = false)
            : this(commandName, resourceName == null ? null : new[] { resourceName }, resourceChangeMode)
        {
        }

        public PluginCommandHandlerAttribute(string commandName = null, string[] resourceNames = null, bool resourceChangeMode = false,
            bool readOnly = false, bool initManager = false, bool isOnlineAction = false)
        {
            CommandName = commandName;
            ResourceNames = resourceNames;
            ResourceChangeMode = resourceChangeMode;
            ReadOnly = readOnly;
            InitManager = initManager;
            IsOnlineAction = isOnlineAction;
        }

        public string CommandName { get; }

        /// <summary>
        /// The resources the command works on, for the access rules.
        /// </summary>
        public string[] ResourceNames { get; }

        /// <summary>
        /// Whether the command changes its resources.
        /// </summary>
        public bool ResourceChangeMode { get; }

        public bool ReadOnly { get; }

        public bool InitManager { get; }

        public bool IsOnlineAction { get; }
    }
}
