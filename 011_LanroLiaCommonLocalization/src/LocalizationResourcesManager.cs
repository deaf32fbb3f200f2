/*
 * Holds the loaded localization resources for all languages and picks one for each lookup.
 * ReloadResources must run before any lookup. It reads each file matching *.htm in the
 * localization folder into a per-language dictionary, optionally dumps them as XML, and then swaps
 * the dictionary in whole. Lookups fall back to the default language when the requested one is
 * missing.
 */
using LanroLia.Common.Log;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace LanroLia.Common.Localization
{
    public class LocalizationResourcesManager
    {
        public const string DefaultLocalizationResourcesFolder = "Resources/Localization/";

        /// <summary>
        /// Null until the first ReloadResources call, then replaced by reference on each reload, so
        /// readers see either the old set or the new one.
        /// </summary>
        private Dictionary<LanguageUID, ILocalizedResources> _localizedResources;
        private readonly LanguageUID _defaultLanguage;
        private readonly object _syncObject = new object();
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        private string _localizationPath;
        private LocalizationOptions _options;
        /// <summary>
        /// Counts reloads only while DumpPerRequest is false, so the first counted reload triggers
        /// the start-up dump.
        /// </summary>
        private int _reloadResourcesCount;

        public LocalizationResourcesManager(LocalizationOptions options = default)
        {
            if (options == null)
                options = new LocalizationOptions();

            _defaultLanguage = options.DefaultLanguage;
            _options = options;

            var mainPath = AppDomain.CurrentDomain.BaseDirectory;

            // Relative folders are resolved against the application base directory; an absolute
            // folder replaces it, as Path.Combine does.
            _localizationPath = Path.Combine(mainPath, _options.LocalizationFolder ?? DefaultLocalizationResourcesFolder);
            // DumpFolder is written back into the options object, so a caller's instance ends up
            // holding the combined path.
            _options.DumpFolder = Path.Combine(mainPath, _options.DumpFolder ?? DefaultLocalizationResourcesFolder);
        }

        public string LocalizationPath => _localizationPath;
        public LanguageUID DefaultLanguage => _defaultLanguage;

        public void ReloadResources(string fullPathToLocalizations = null)
        {
            if (fullPathToLocalizations != null)
                _localizationPath = fullPathToLocalizations;

            var res = LoadAllResources();

            // With DumpPerRequest set, short-circuiting means the counter is never touched.
            // Otherwise DumpOnStartUp dumps only when the increment returns 1, which happens once
            // even if reloads race.
            if (_options.DumpPerRequest 
                || (_options.DumpOnStartUp && Interlocked.Increment(ref _reloadResourcesCount) == 1))
            {
                // The lock stops concurrent reloads from writing the dump files at the same time.
                lock (_syncObject)
                {
                    DumpAllResources(res.Values);
                }
            }

            _localizedResources = res;
        }

        public ILocalizedResources GetResourcesDefault()
        {
            // Returns null when no resource was loaded for the default language.
            _localizedResources.TryGetValue(DefaultLanguage, out var res);
            return res;
        }

        public ILocalizedResources GetResources(LanguageUID lang)
        {
            if(!_localizedResources.TryGetValue(lang, out var res))
            {
                res = GetResourcesDefault();
            }
            return res;
        }

        private Dictionary<LanguageUID, ILocalizedResources> LoadAllResources()
        {
            var resources = new Dictionary<LanguageUID, ILocalizedResources>();

            // Each file is loaded by LocalizedStringResource. If two files share a language, the
            // later one is kept. A file that fails to load keeps Language at its default value 0,
            // which is no named member.
            foreach (var p in Directory.GetFiles(LocalizationPath, "*.htm"))
            {
                var res = new LocalizedStringResource(p);
                resources[res.Language] = res;
            }

            return resources;
        }

        private void DumpAllResources(ICollection<ILocalizedResources> localizedResources)
        {
            if (localizedResources.Count == 0)
                return;

            Directory.CreateDirectory(_options.DumpFolder);

            var dumper = new LocalizationXmlResourceProvider();
            // The loop casts each item to LocalizedStringResource, which holds because
            // LoadAllResources stores only that type. Files are named after the enum member, as in
            // dump_EN.xml.
            foreach(LocalizedStringResource res in localizedResources)
            {
                var path = Path.Combine(_options.DumpFolder, $"dump_{res.Language}.xml");
                dumper.SaveLocalizationResource(res, path);
            }
        }

        public class LocalizationOptions
        {
            /// <summary>
            /// The default language to use.
            /// </summary>
            public LanguageUID DefaultLanguage { get; set; } = LanguageUID.EN;

            /// <summary>
            /// Set to <c>true</c> if dump localization resourses should be done on startup.
            /// </summary>
            public bool DumpOnStartUp { get; set; }

            /// <summary>
            /// Set to <c>true</c> if resources should be reloaded on every request.
            /// </summary>
            public bool ReloadPerRequest { get; set; }
            
            /// <summary>
            /// Set to <c>true</c> if dump localization resourses should be done on every reload work.
            /// </summary>
            public bool DumpPerRequest { get; set; }

            /// <summary>
            /// The folder with localization resources used by current instance.
            /// </summary>
            public string LocalizationFolder { get; set; } = LocalizationResourcesManager.DefaultLocalizationResourcesFolder;

            /// <summary>
            /// The folder where all localization resources will be dumped to.
            /// </summary>
            public string DumpFolder { get; set; } = LocalizationResourcesManager.DefaultLocalizationResourcesFolder;
        }
    }
}
