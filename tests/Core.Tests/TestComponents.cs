/*
 * Components that PlatformTests binds into the platform: a plugin with two command handlers, and a
 * REST provider whose web host serves PingController. LoadSettings turns the static ports into
 * provider settings and also stores the platform and settings in static fields. TestStarter's
 * constructor reads those fields, because UseStartup creates it with only IConfiguration.
 * LoadSettings must therefore run before the web host builds the starter. Start sets the Started
 * event once the base provider has started, which lets a test wait for the listeners.
 */
using System;
using System.Threading;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;

namespace Core.Tests
{
    public class TestPlugin : PlatformPlugin
    {
        public TestPlugin() : base(new ComponentInfo("0B7C1A52-9D0E-4C41-9E55-2C0F4E6A1D11", "TestPlugin", "test plugin"))
        {
        }

        /// <summary>
        /// The command name is given explicitly, and text and count take the command's arguments in
        /// order while the context comes last.
        /// </summary>
        [PluginCommandHandler("Echo")]
        public DtoOperationResult EchoHandler(string text, int count, ICommandExecutionContext context)
        {
            // For example, "abc", 2 and a non-null context give "abc2True".
            return new DtoOperationResult(true, text + count + (context != null));
        }

        /// <summary>
        /// No name is given here, yet the tests dispatch this handler as "Fail", its method name.
        /// </summary>
        [PluginCommandHandler]
        public DtoOperationResult Fail(ICommandExecutionContext context)
        {
            // PlatformTests looks for this message text in the failed response's ErrorMessage.
            throw new InvalidOperationException("handler failed");
        }
    }

    /// <summary>
    /// A REST provider as the programs write one, answering GET api/v1/ping.
    /// </summary>
    public class TestRestProvider : InterfaceProviderRest
    {
        public static int HttpPort, HttpsPort;
        public static readonly ManualResetEventSlim Started = new ManualResetEventSlim();
        /// <summary>
        /// These fields hand state from LoadSettings to TestStarter, and since they are static, one
        /// platform at a time can use them.
        /// </summary>
        internal static IPlatform CurrentPlatform;
        internal static InterfaceProviderRestSettings CurrentSettings;

        public TestRestProvider() : base(new ComponentInfo("3D5B0C1E-6F7A-4B8C-9D0E-1F2A3B4C5D6E", "Tests.Rest", "TestRest", "test provider"))
        {
            Logger = NLog.LogManager.GetCurrentClassLogger();
        }

        protected override InterfaceProviderRestSettings LoadSettings(IPlatform platform)
        {
            CurrentPlatform = platform;
            return CurrentSettings = new InterfaceProviderRestSettings
            {
                API_port = HttpPort,
                API_SSL_port = HttpsPort,
                LocalPath = AppContext.BaseDirectory,
                ConfigureIdentity = true,
                Swagger = new SwaggerSettings { IsConfigured = false }
            };
        }

        protected override IWebHostBuilder ConfigureAspCore(IWebHostBuilder webHost, InterfaceProviderRestSettings settings)
        {
            return webHost.UseStartup<TestStarter>();
        }

        public override void Start()
        {
            base.Start();
            // The event is never reset, so once set it stays set for every later wait in the
            // process.
            Started.Set();
        }
    }

    public class TestStarter : WebServiceStarter
    {
        public TestStarter(IConfiguration configuration) : base(configuration)
        {
            // Both values are null unless LoadSettings has already run in this process.
            _platform = TestRestProvider.CurrentPlatform;
            _settings = TestRestProvider.CurrentSettings;
        }

        /// <summary>
        /// The three overrides are empty, so the web host registers no extra components, model
        /// mappers or data services.
        /// </summary>
        protected override void ConfigureComponents(IServiceCollection services) { }
        protected override void ConfigureModelMappers(ComponentsModelMapper mapper, IServiceCollection services) { }
        protected override void ConfigureDataServices(IServiceCollection services) { }
    }

    [Route("api/v1/ping")]
    public class PingController : ControllerBase
    {
        [HttpGet]
        public string Get() => "pong";
    }
}
