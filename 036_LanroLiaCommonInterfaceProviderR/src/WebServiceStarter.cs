using LanroLia.Common.Authentication;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Common.InterfaceProvider.Rest.Extensions;
using LanroLia.Common.InterfaceProvider.Rest.Swagger;
using LanroLia.Common.InterfaceProvider.Rest.Swagger.Filters;
using LanroLia.Common.Log;
using LanroLia.Common.Services;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.OpenApi.Models;
using NLog;
using NLog.Extensions.Logging;
using NLog.Web;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;
using System;
using System.IO;
using Microsoft.IdentityModel.Tokens;
using IAuthenticationService = LanroLia.Common.Services.IAuthenticationService;

namespace LanroLia.Common.InterfaceProvider.Rest
{
    /// <summary>
    /// Abstract WEB service starter class, that provides basic functional for database interface provider.
    /// </summary>
    public abstract class WebServiceStarter
    {
        #region --  Protected fields  --
        /// <summary>
        /// Logger instance.
        /// </summary>
        protected readonly NLog.ILogger _logger;
        /// <summary>
        /// Platform instance.
        /// </summary>
        protected IPlatform _platform;
        /// <summary>
        /// Provider settings.
        /// </summary>
        protected InterfaceProviderRestSettings _settings;
        #endregion
        #region --  Protected methods  --
        /// <summary>
        /// Configure platform components callback interface.
        /// </summary>
        /// <param name="services">Services instance.</param>
        protected abstract void ConfigureComponents(IServiceCollection services);
        /// <summary>
        /// Configure entities mapping callback interface.
        /// </summary>
        /// <param name="mapper">Model mapper instance.</param>
        /// /// <param name="services">Services instance.</param>
        protected abstract void ConfigureModelMappers(ComponentsModelMapper mapper, IServiceCollection services);
        /// <summary>
        /// Configure custom services instances callback interface.
        /// </summary>
        /// <param name="services">Services instance.</param>
        protected abstract void ConfigureDataServices(IServiceCollection services);
        #endregion
        #region --  Public constructors  --
        /// <summary>
        /// INitializes a new instance of the <see cref="WebServiceStarter"/> class.
        /// </summary>
        /// <param name="configuration">Configuration instance.</param>
        protected WebServiceStarter(IConfiguration configuration)
        {
            Configuration = configuration;
            _logger = PlatformLogManager.GetDefaultLogger(GetType().FullName);
        }
        #endregion
        #region --  Public properties  --
        /// <summary>
        /// Gets the configuration instance.
        /// </summary>
        public IConfiguration Configuration { get; }
        #endregion
        #region --  Public methods  --
        /// <summary>
        /// This method gets called by the runtime. Use this method to add services to the container.
        /// </summary>
        /// <param name="services">Services collection instance.</param>
        public void ConfigureServices(IServiceCollection services)
        {
            try
            {
                services.AddSingleton(_platform);
                // Configure plugin models mapper
                var modelMapper = new ComponentsModelMapper();
                // add current plugin models mapper
                modelMapper.BindPlatformModelMappers();
                ConfigureModelMappers(modelMapper, services);
                services.AddSingleton<IModelsMapper>(ctx => modelMapper);
                ConfigureComponents(services);
                ConfigureDataServices(services);
                services.AddSingleton<DataServices.IDataServiceRepository>(ctx => new DataServiceRepository(ctx));
                // Add framework services.
                ConfigureAspServices(services);
                ConfigureAuthorization(services);
            }
            catch (Exception e)
            {
                LogWebServiceStartupExceptions(e, "Configuration WEB services error");
                throw;
            }
        }
        /// <summary>
        /// Configure HTTP request handlers.
        /// </summary>
        /// <param name="app">Application builder instance.</param>
        /// <param name="env">Environment instance.</param>
        /// <param name="loggerFactory">Logger factory instance.</param>
        /// <param name="service">Service provider.</param>
        public virtual void Configure(
            IApplicationBuilder app,
            IHostingEnvironment env,
            ILoggerFactory loggerFactory,
            IServiceProvider service)
        {
            try
            {
                if (_settings.UseRequestLogging)
                {
                    app.UseRequestLogging();
                }
                // Set swagger configuration
                if (_settings.Swagger.IsConfigured)
                {
                    EnableSwaggerMiddleware(app);
                }
                if (_settings.ConfigureIdentity)
                {
                    app.UseAuthentication();
                }
                loggerFactory.AddProvider(new NLogLoggerProvider());
                if (_settings.ConfigureCors)
                {
                    // Set Cors headers; credentials (cookies) are not allowed to other origins, which call with a token
                    app.UseCors(
                        builder =>
                            builder.SetIsOriginAllowed(origin => true)
                                .AllowAnyMethod()
                                .AllowAnyHeader());
                }
                if (env.IsDevelopment())
                {
                    app.UseDeveloperExceptionPage();
                    PlatformLogManager.GetDefaultLogger()?.Info("Entered the development mode");
                }
                else
                {
                    app.UseExceptionHandler("/Home/Error");
                }
                if (_settings.RedirectToHTTPS)
                {
                    var option = new RewriteOptions().AddRedirectToHttps(301, _settings.API_SSL_port);
                    app.UseRewriter(option);
                }
                var webConfiguration = GetWebConfiguration();
                if (webConfiguration?.DefaultFiles == null)
                {
                    app.UseDefaultFiles();
                }
                else
                {
                    app.UseDefaultFiles(webConfiguration?.DefaultFiles);
                }
                if (webConfiguration?.StaticFiles == null)
                {
                    app.UseStaticFiles();
                }
                else
                {
                    app.UseStaticFiles(webConfiguration?.StaticFiles);
                }
                app.UseExceptionMiddleware();
                UseMvc(app);
            }
            catch (Exception x)
            {
                LogWebServiceStartupExceptions(x, "Configuration HTTP request error.");
                throw;
            }
        }
        #endregion
        #region --  Protected methods  --
        /// <summary>
        /// Configure data services instance callback method.
        /// </summary>
        /// <param name="services">Services collection instance.</param>
        protected virtual void ConfigureAspServices(IServiceCollection services)
        {
            if (_settings.ConfigureCors)
            {
                services.AddCors();
            }
            AddMvcService(services);
            // anti XSRF attack
            AddAntiforgeryService(services);

            if (_settings.Swagger.IsConfigured)
            {
                ConfigureSwagger(services);
            }
            if (_settings.ConfigureIdentity)
            {
                ConfigureIdentity(services);
            }
        }
        /// <summary>
        /// Add antiforgery service.
        /// </summary>
        /// <param name="services">Services instance.</param>
        protected virtual void AddAntiforgeryService(IServiceCollection services)
        {
            // anti XSRF attack
            services.AddAntiforgery(
                options =>
                {
                    options.Cookie.Name = "_af";
                    options.Cookie.HttpOnly = true;
                    options.Cookie.SecurePolicy = CookieSecurePolicy.Always;
                    options.HeaderName = "X-XSRF-TOKEN";
                });
        }
        /// <summary>
        /// MVC middleware register callback method
        /// </summary>
        /// <param name="app">Application builder instance.</param>
        protected virtual void UseMvc(IApplicationBuilder app)
        {
            // forbid dynamic controller connection
            app.UseMvc(
                routes =>
                {
                    routes.MapRoute(
                        "default",
                        "{controller}/{action?}/{id?}",
                        new
                        {
                            controller = "{controller}",
                            action = "ActionNotImplemented",
                            id = "{controller}/{action?}/{id?}"
                        });
                    routes.MapSpaFallbackRoute(
                        "spa-fallback",
                        new { controller = "Home", action = "Index" });
                });

        }
        /// <summary>
        /// Add MVC service callback method.
        /// </summary>
        /// <param name="services">Services instance.</param>
        protected virtual void AddMvcService(IServiceCollection services)
        {
            services.AddMvc(
                options =>
                {
                    options.SslPort = _settings.API_SSL_port;
                    if (_settings.RedirectToHTTPS)
                    {
                        options.Filters.Add(new RequireHttpsAttribute());
                    }
                    // UseMvc below needs the MVC router.
                    options.EnableEndpointRouting = false;
                });
        }
        /// <summary>
        /// Log webservice startup exceptions
        /// </summary>
        /// <param name="ex">Exception data.</param>
        /// <param name="errorDescription">Error description.</param>
        protected void LogWebServiceStartupExceptions(Exception ex, string errorDescription)
        {
            _logger?.Error($"{errorDescription} [Error:'{ex.Message}'][TBD]");
            if (ex.InnerException != null)
            {
                _logger?.Debug($"Inner exception message: {ex.InnerException.Message}");
            }
            if (!string.IsNullOrEmpty(ex.StackTrace))
            {
                _logger?.Debug($"Stack Trace: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Identity service configure method.
        /// </summary>
        /// /// <param name="services">Services instance.</param>
        protected virtual void ConfigureIdentity(IServiceCollection services)
        {
            AddIdentityTypes(services);
            var authService = _platform?.Services.GetService<IAuthenticationService>();
            var validationParameters = ConfigureTokenValidationParameters(services, authService);
            AddAuthenticationOptions(services, validationParameters);
            ConfigureIdentityServices(services, authService);
        }
        /// <summary>
        /// Configure authorization callback implementation.
        /// </summary>
        /// <param name="services">Services instance.</param>
        protected virtual void ConfigureAuthorization(IServiceCollection services)
        {

        }
        /// <summary>
        /// Get web configuration callback implementation.
        /// </summary>
        /// <returns>Returns web configuration instance.</returns>
        protected virtual WebConfiguration GetWebConfiguration()
        {
            return null;
        }
        /// <summary>
        /// Add authentication options callback method.
        /// </summary>
        /// <param name="services">Services collection instance.</param>
        /// <param name="tokenValidationParameters">Token validation parameters instance.</param>
        protected virtual void AddAuthenticationOptions(IServiceCollection services, TokenValidationParameters tokenValidationParameters)
        {
            services.AddAuthentication(options =>
            {
                options.DefaultAuthenticateScheme = "Bearer";
                options.DefaultScheme = "Bearer";
                options.DefaultChallengeScheme = "Bearer";
                options.DefaultSignOutScheme = "Bearer";
            }).AddJwtBearer(cfg =>
            {
                cfg.RequireHttpsMetadata = false;
                cfg.SaveToken = true;
                cfg.TokenValidationParameters = tokenValidationParameters;
                // Partner nodes call with tokens signed by the certificates in the folder PlatformAuthenticatorConfig names.
                if (_platform?.Parameters.AppConfig.GetSection("PlatformAuthenticatorConfig").Exists() == true)
                    cfg.TokenHandlers.Add(new Authentication.PartnerTokenHandler(new PlatformAuthenticator(_platform.Parameters.AppConfig)));
            });
        }
        /// <summary>
        /// Add identity types callback method.
        /// </summary>
        /// <param name="services">Services collection instance.</param>
        protected virtual void AddIdentityTypes(IServiceCollection services)
        {
            services.AddIdentity<DtoUser, DtoUserRole>(o =>
               {
                   // configure identity options
                   o.Password.RequireDigit = false;
                   o.Password.RequireLowercase = false;
                   o.Password.RequireUppercase = false;
                   o.Password.RequireNonAlphanumeric = false;
                   o.Password.RequiredLength = 1;
               }).AddDefaultTokenProviders();
        }
        /// <summary>
        /// Configure identity services callback implementation.
        /// </summary>
        /// <param name="services">Services collection instance.</param>
        /// <param name="authService">Authentication service instance.</param>
        protected virtual void ConfigureIdentityServices(IServiceCollection services, IAuthenticationService authService)
        {
            services.AddSingleton<IUserStore<DtoUser>>(authService.GetUserStore());
            services.AddSingleton<IRoleStore<DtoUserRole>>(authService.GetRoleStore());
        }
        /// <summary>
        /// Configure token validation parameters callback implementation.
        /// </summary>
        protected virtual TokenValidationParameters ConfigureTokenValidationParameters(IServiceCollection services, IAuthenticationService authService)
        {
            return authService.GetTokenValidationParameters();
        }
        /// <summary>
        /// Configure swagger service callback method.
        /// </summary>
        /// <param name="services">Services collection instance.</param>
        protected virtual void ConfigureSwagger(IServiceCollection services)
        {
            _logger?.Info("Registering the Swagger service ...");
            services.AddSwaggerGen(c =>
            {
                // Define the OpenAPI document
                SwaggerDefineDoc(c);
                if (!string.IsNullOrEmpty(_settings.Swagger.ApiFileName))
                {
                    var path = Path.Combine(_settings.LocalPath, _settings.Swagger.ApiFileName);
                    if (File.Exists(path))
                    {
                        // Set the comments path for the Swagger JSON and UI.
                        c.IncludeXmlComments(path, false);
                    }
                    else
                    {
                        _logger.Warn($"Swagger API file '{path}' not found.");
                    }
                }
                SwaggerSetupSecurityDefinitions(c);
                // Swagger 2.+ support
                SwaggerSetupFilters(c);
                // sort actions by relative path
                c.OrderActionsBy(api => api.RelativePath);
            });
            _logger?.Info("Swagger service is registered");
        }
        /// <summary>
        /// Define documentation. callback method.
        /// </summary>
        /// <param name="options">Swagger documentation options.</param>
        protected virtual void SwaggerDefineDoc(SwaggerGenOptions options)
        {
            options.SwaggerDoc("v1",
                new OpenApiInfo
                {
                    Title = _settings.ProviderApiName,
                    Version = _settings.ProviderApiVerStr,
                    Description = _settings.ProviderApiDescription,
                    TermsOfService = string.IsNullOrEmpty(_settings.ProviderTermsOfService)
                        ? new Uri("None", UriKind.Relative)
                        : new Uri(_settings.ProviderTermsOfService),
                    Contact = _settings.Swagger.Contract
                });
        }
        /// <summary>
        /// Setup filters callback method.
        /// </summary>
        /// <param name="options">Swagger documentation options.</param>
        protected virtual SwaggerGenOptions SwaggerSetupFilters(SwaggerGenOptions options)
        {
            // hide ignored project properties
            options.SchemaFilter<ExcludeProperty>();
            return options;
        }
        /// <summary>
        /// Setup security definitions.
        /// </summary>
        protected virtual SwaggerGenOptions SwaggerSetupSecurityDefinitions(SwaggerGenOptions options)
        {
            // APIToken-based REST authentication
            var securityScheme = new OpenApiSecurityScheme
            {
                In = ParameterLocation.Header,
                Description = "Please insert JWT with Bearer into field. Example: \"Authorization: Bearer {token}\"",
                Name = "Authorization",
                Type = SecuritySchemeType.ApiKey
            };
            options.AddSecurityDefinition("Bearer", securityScheme);
            // Make sure swagger UI requires a Bearer token specified
            var securityScheme1 = new OpenApiSecurityScheme()
            {
                Reference = new OpenApiReference()
                {
                    Id = "Bearer",
                    Type = ReferenceType.SecurityScheme
                }
            };
            var security = new OpenApiSecurityRequirement()
            {
                { securityScheme1, Array.Empty<string>()},
            };
            options.AddSecurityRequirement(security);
            return options;
        }
        /// <summary>
        /// Enable swagger middleware callback method.
        /// </summary>
        /// <param name="app">Application builder instance.</param>
        protected virtual void EnableSwaggerMiddleware(IApplicationBuilder app)
        {
            // Enable middleware to serve swagger-ui (HTML, JS, CSS, etc.),
            // specifying the Swagger JSON endpoint.
            app.UseSwagger();
            app.UseSwaggerUI(c =>
            {
                c.SwaggerEndpoint(_settings.Swagger.EndPointPath, _settings.ProviderApiName + " " + _settings.ProviderApiVerStr);
            });
        }
        #endregion
    }
}
