using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.Services;
using LanroLia.Common.Task;
using LanroLia.Core.Command.Executors;

namespace LanroLia.Core.Services
{
    /// <summary>
    /// Finds plugins by name and runs their commands: the handler is the public method of the plugin's command
    /// handlers provider whose [PluginCommandHandler] name (the method name when none is given) matches.
    /// </summary>
    internal class PluginsService : IPluginsService
    {
        private readonly List<IPlatformPlugin> _plugins = new List<IPlatformPlugin>();
        private readonly Func<IPermissionAuthorizationService> _authorization;

        public PluginsService(Func<IPermissionAuthorizationService> authorization)
        {
            _authorization = authorization;
        }

        internal void RegisterPlugin(IPlatformPlugin plugin)
        {
            lock (_plugins)
                _plugins.Add(plugin);
        }

        public ComponentUid LookupPlugin(string name)
        {
            lock (_plugins)
                return _plugins.FirstOrDefault(p => p.Info.Name == name)?.Info.Uid;
        }

        /// <summary>
        /// Serial (one at a time per plugin) and synchronous commands run at once and return the handler's result;
        /// asynchronous ones run as a task and return its id. An unknown plugin or command, a user without access to it, or a handler that throws, gives a failed response.
        /// </summary>
        public CommandResponse ExecuteCommand(ComponentUid pluginUid, string commandName, CommandParameters parameters)
        {
            IPlatformPlugin plugin;
            lock (_plugins)
                plugin = _plugins.FirstOrDefault(p => p.Info.Uid.Equals(pluginUid));
            if (plugin == null)
                return CommandResponse.CreateFailResponse(new InvalidOperationException($"Plugin '{pluginUid}' is not found."));

            var handlersProvider = plugin.GetCommandHandlersProvider();
            var handler = FindHandler(handlersProvider, commandName);
            if (handler == null)
                return CommandResponse.CreateFailResponse(new InvalidOperationException($"Command '{commandName}' is not supported by plugin '{plugin.Info.Name}'."));

            // A user's command runs when the user's roles give access to it (the rules the plugin registered).
            var caller = parameters?.Metadata?.CallerID?.User;
            if (caller != null && _authorization()?.Authorize(caller, plugin.Info.Uid.ToString(), commandName) == false)
                return CommandResponse.CreateFailResponse(new UnauthorizedAccessException($"User '{caller.Name}' has no access to the command '{commandName}'."));

            Func<ICommandExecutionContext, CommandResponse> func = ctx => InvokeHandler(handlersProvider, handler, parameters?.Args, ctx);
            if (parameters?.ExecutionType == CommandExecutionType.Asynchronous)
            {
                var task = ServiceCommandExecutor.ExecuteTask(func, commandName, parameters.TaskType, null, parameters.Metadata);
                return CommandResponse.CreateAsyncResponse(task.Id);
            }
            if (parameters?.ExecutionType == CommandExecutionType.Serial)
            {
                // Serial commands of a plugin run one after another.
                lock (plugin)
                    return ServiceCommandExecutor.ExecuteFunction(func, new PluginCommand(commandName, parameters));
            }
            return ServiceCommandExecutor.ExecuteFunction(func, new PluginCommand(commandName, parameters));
        }

        private static MethodInfo FindHandler(object handlersProvider, string commandName)
        {
            return handlersProvider?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.GetCustomAttribute<PluginCommandHandlerAttribute>() is PluginCommandHandlerAttribute a
                                     && (a.CommandName ?? m.Name) == commandName);
        }

        /// <summary>
        /// Binds the arguments by position; a parameter of type ICommandExecutionContext gets the context, a
        /// missing argument its default value.
        /// </summary>
        private static CommandResponse InvokeHandler(object handlersProvider, MethodInfo handler, object[] args, ICommandExecutionContext ctx)
        {
            args ??= Array.Empty<object>();
            var parameters = handler.GetParameters();
            var values = new object[parameters.Length];
            var argIndex = 0;
            for (var i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (typeof(ICommandExecutionContext).IsAssignableFrom(type))
                    values[i] = ctx;
                else if (argIndex < args.Length)
                    values[i] = args[argIndex++];
                else if (parameters[i].HasDefaultValue)
                    values[i] = parameters[i].DefaultValue;
                else
                    values[i] = type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            try
            {
                return CommandResponse.CreateCompleteResponse(handler.Invoke(handlersProvider, values));
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private class PluginCommand : ICommand
        {
            public PluginCommand(string name, ICommandParameters parameters)
            {
                Name = name;
                Parameters = parameters;
            }

            public string Name { get; }
            public LanroLia.DTO.DtoBase Data => null;
            public ICommandParameters Parameters { get; }
        }
    }
}
