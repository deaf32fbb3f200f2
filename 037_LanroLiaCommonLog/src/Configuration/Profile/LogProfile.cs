/*
 * Builds a named profile from a list of namespaces that can only grow. The Register methods append
 * and return the same instance, so calls chain; CreateDefault uses this to make a profile named
 * "Default" with one namespace. Repeated namespaces are kept. ToString joins the list with commas,
 * so a profile "Default" with "App" and "App.Web" prints "Default: App, App.Web".
 */
using System;
using System.Collections.Generic;

namespace LanroLia.Common.Log.Configuration.Profile
{
    public class LogProfile : ILogProfile
    {
        public const string DefaultLogProfileName = "Default";

        private readonly List<string> _namespaces;

        public LogProfile(string name)
        {
            Name = name;

            _namespaces = new List<string>();
        }

        // ILogProfile's properties
        public string Name { get; }

        public IEnumerable<string> Namespaces { get => _namespaces; }

        public LogProfile RegisterNamespace(string newNamespace)
        {
            _namespaces.Add(newNamespace);
            return this;
        }

        public LogProfile RegisterNamespaces(IEnumerable<string> newNamespaces)
        {
            _namespaces.AddRange(newNamespaces);
            return this;
        }

        public override string ToString()
        {
            return $"{Name}: {String.Join(", ", _namespaces)}";
        }

        public static LogProfile CreateDefault(string defaultNamespace)
        {
            return new LogProfile(DefaultLogProfileName)
                .RegisterNamespace(defaultNamespace);
        }
    }
}
