/*
 * Configures the ASP.NET Core host for the VSA management API on top of the shared starter base.
 * The constructor takes the platform and settings from VSAManagmentRestProvider's statics, so the
 * provider must be initialized first. Registration exposes the one platform adapter under two
 * interfaces and adds a per-request SessionContext built from the bearer token. It also registers
 * the data services controllers depend on and enables URL-segment API versioning. Routes are
 * mapped as endpoints after authorization.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Swashbuckle.AspNetCore.SwaggerGen;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.Services;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Environment;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.FileShares;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Network;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Environment;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.FileShares;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Network;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Events;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Services;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Services.Implementations;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement
{
    /// <summary>
    /// Web service of the VSA management provider: the plugin adapter, the data services the
    /// controllers take, the login chain and API versioning.
    /// </summary>
    internal class WebServiceStarter : LanroLia.Common.InterfaceProvider.Rest.WebServiceStarter
    {
        public WebServiceStarter(IConfiguration configuration) : base(configuration)
        {
            // Platform is null if OnInitialize hasn't run. The settings are the same instance the
            // provider changed, so site overrides are already in them.
            _platform = VSAManagmentRestProvider.Platform;
            _settings = VSAManagmentRestProvider.VSAManagerInterfaceProviderSettings;
        }

        protected override void ConfigureComponents(IServiceCollection services)
        {
            // One adapter instance backs both interfaces, so any state it holds is shared by
            // consumers of either.
            var adapter = PlatformServices.Instance.GetService<VSAManagementAdapter>();
            services.AddSingleton<IPluginServiceProvider>(adapter);
            services.AddSingleton<IVSAManagmentAdapter>(adapter);
        }

        /// <summary>
        /// Nothing is registered here; the provider builds its ComponentsModelMapper in
        /// InitializeProviderEnv.
        /// </summary>
        protected override void ConfigureModelMappers(ComponentsModelMapper mapper, IServiceCollection services)
        {
        }

        protected override void ConfigureDataServices(IServiceCollection services)
        {
            // CreateSessionContext reaches the current request through the accessor.
            services.AddHttpContextAccessor();
            // Resolved once at startup from the platform and shared by all requests;
            // CreateSessionContext uses it to look up token users.
            services.AddSingleton(_platform.Services.GetService<IAuthorizationService>());
            // Scoped, so one SessionContext per request, built the first time something resolves
            // it.
            services.AddScoped(CreateSessionContext);
            services.AddSingleton<EventLog>();
            services.AddScoped<AuthorizationProvider>();
            services.AddScoped<ILoginPermissionsValidatorService, LoginPermissionsValidatorService>();

            // Scoped, so each request gets its own instances; those taking SessionContext, as
            // LogEventServiceProvider does, get that request's.
            services.AddScoped<IAccountService, AccountService>();
            services.AddScoped<IUserAccessControlService, UserAccessControlService>();
            services.AddScoped<ILogEventServiceProvider, LogEventServiceProvider>();
            services.AddScoped<IEventCreatorServiceProvider, EventCreatorServiceProvider>();
            services.AddScoped<IVSAHostManagementServiceProvider, VSAHostManagementServiceProvider>();
            services.AddScoped<IHostManagementServiceProvider, HostManagementServiceProvider>();
            // The only singleton in this list; one instance serves all requests.
            services.AddSingleton<IVSAManagementPluginInfoService, VSAManagementPluginInfoService>();
            services.AddScoped<IVCenterPluginService, VCenterPluginService>();
            services.AddScoped<IStorageNodesServiceProvider, StorageNodesServiceProvider>();
            services.AddScoped<IResourceMonitorService, ResourceMonitorService>();
            services.AddScoped<IPhysicalDisksProvider, PhysicalDisksProvider>();
            services.AddScoped<IEnvironmentInfoServiceProvider, EnvironmentInfoServiceProvider>();
            services.AddScoped<INodeNetworkServiceProvider, NodeNetworkServiceProvider>();
            services.AddScoped<IHaNetworkService, HaNetworkService>();
            services.AddScoped<IStoragePoolsProvider, StoragePoolsProvider>();
            services.AddScoped<IStorageVolumesProvider, StorageVolumesProvider>();
            services.AddScoped<IVirtualVolumesProvider, VirtualVolumesProvider>();
            services.AddScoped<IVTLDevicesProvider, VTLDevicesProvider>();
            services.AddScoped<IZeroDayWizardProvider, ZeroDayWizardProvider>();
            services.AddScoped<ISpdkService, SpdkService>();
            services.AddScoped<IFileSharesService, FileSharesService>();
            services.AddScoped<ITaskServiceProvider, TaskServiceProvider>();

            // The API explorer describes each version's actions with the version in their paths (api/v1/...,
            // api/v2/...), so the versions' like routes stand apart in the Swagger document.
            services.AddApiVersioning(options =>
            {
                options.DefaultApiVersion = new ApiVersion(1, 0);
                // A request that names no version is treated as 1.0.
                options.AssumeDefaultVersionWhenUnspecified = true;
            }).AddMvc().AddApiExplorer(options => options.SubstituteApiVersionInUrl = true);
        }

        /// <summary>
        /// The one document holds the routes of every API version (the explorer groups them by version).
        /// </summary>
        protected override void SwaggerDefineDoc(SwaggerGenOptions options)
        {
            base.SwaggerDefineDoc(options);
            options.DocInclusionPredicate((document, description) => true);
        }

        /// <summary>
        /// The session of a request: the user of its bearer token (none without one) and the
        /// client's address and agent.
        /// </summary>
        private static SessionContext CreateSessionContext(IServiceProvider services)
        {
            // HttpContext can be null outside a request; the ?. chain then gives a null token and
            // no user lookup.
            var httpContext = services.GetRequiredService<IHttpContextAccessor>().HttpContext;
            // "Bearer abc123" gives "abc123". A header without the prefix is used whole after
            // trimming. An empty header gives an empty token and no user.
            var token = httpContext?.Request.Headers.Authorization.ToString().Replace("Bearer ", string.Empty).Trim();
            var user = string.IsNullOrEmpty(token) ? null : services.GetRequiredService<IAuthorizationService>().FindUserByToken(token);
            // If no user is found, the user and session uid are null, but the context still
            // carries client address and agent.
            return new SessionContext(user, user?.SessionUid)
            {
                RequestContext = new RequestContext(httpContext?.Connection.RemoteIpAddress, httpContext?.Request.Headers.UserAgent.ToString())
            };
        }

        protected override void AddMvcService(IServiceCollection services)
        {
            services
                .AddMvc(options =>
                {
                    // RequireHttps redirects to SslPort. With the filter added, plain-HTTP GETs
                    // are redirected and other methods get 403. RedirectToHTTPS is false unless
                    // UseHTTPS is on.
                    options.SslPort = _settings.API_SSL_port;
                    if (_settings.RedirectToHTTPS)
                    {
                        options.Filters.Add((IFilterMetadata)new RequireHttpsAttribute());
                    }
                }).AddNewtonsoftJson();
            services.Configure<RazorViewEngineOptions>(options => options.ViewLocationExpanders.Add(new ViewsLocator()));
        }

        /// <summary>
        /// API versioning selects actions through endpoint routing, so routes are mapped as
        /// endpoints (attribute routes and the conventional Home route).
        /// </summary>
        protected override void UseMvc(IApplicationBuilder app)
        {
            // UseRouting must come before UseAuthorization so endpoint metadata such as
            // [Authorize] is known, and both before UseEndpoints.
            app.UseRouting();
            app.UseAuthorization();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                // Fallback route: "/" goes to Home/Index, and "/a/b/5" to controller a, action b,
                // id 5.
                endpoints.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");
            });
        }
    }
}
