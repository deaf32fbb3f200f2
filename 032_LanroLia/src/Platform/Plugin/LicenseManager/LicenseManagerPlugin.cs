/*
 * Exposes license commands to the platform's plugin framework. Command names are found by
 * reflection on public instance methods marked with PluginCommandHandler, so adding that attribute
 * is enough to advertise a command. OnInitialize creates the controller in a static field shared
 * by all instances and builds the AutoMapper mapper. Handlers use both, so they must run after
 * initialization. Each handler calls the controller, maps the storage result to a plugin DTO and
 * wraps it in a DtoOperationResult. Activation and removal report exceptions as a successful
 * operation carrying a failed payload; license info returns a failed operation instead.
 */
#nullable disable

using AutoMapper;
using NLog;
using LanroLia.Common;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.LicenseManager.Controllers;
using LanroLia.Platform.Plugin.LicenseManager.Controllers.Interfaces;
using LanroLia.Platform.Plugin.LicenseManager.DTO;
using LanroLia.Platform.Plugin.LicenseManager.Mappers;
using LanroLia.Storage.Management.DTO;
using System;
using System.Collections.Generic;
using LanroLia.Common.Command;

namespace LanroLia.Platform.Plugin.LicenseManager
{
    public class LicenseManagerPlugin : PlatformPlugin
    {
        #region members

        public const string MSG_SUCCESS_OPERATION = "Success";
        /// <summary>
        /// Not assigned in this class, so it stays false; it is the fallback when a command arrives
        /// without metadata.
        /// </summary>
        private bool _defaultReturnReferenceValue;
        private ComponentsModelMapper _componentsModelMapper;
        /// <summary>
        /// Static, so every plugin instance uses the controller created by the most recent
        /// OnInitialize.
        /// </summary>
        public static ILicenseManagerFrontController FrontController;

        #endregion

        #region constructor

        public LicenseManagerPlugin()
            : base(new ComponentInfo(
                    "A1C21C60-1D40-4482-BB6D-6C3F9E831AC1",
                    "LicenseManagerPlugin",
                    "LicenseManager core plug-in for LanroLia platform"))
        {
            Logger = LogManager.GetCurrentClassLogger();
        }

        #endregion

        #region override methods

        public override IEnumerable<string> GetSupportedCommandNames()
        {
            List<string> supportedCommandList = new List<string>();
            
            // DeclaredOnly limits discovery to methods declared on this class, so handlers
            // inherited from PlatformPlugin are not listed; two methods sharing a command name
            // would add that name twice.
            foreach (var method in this.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
            {
                var attribute = Attribute.GetCustomAttribute(method, typeof(PluginCommandHandlerAttribute)) as PluginCommandHandlerAttribute;
                if (attribute != null)
                {
                    supportedCommandList.Add(attribute.CommandName);
                }
            }

            return supportedCommandList;
        }

        protected override bool OnInitialize(IPlatform platform)
        {
            // The controller and mappers are created before returning true, because every handler
            // depends on both.
            FrontController = new LicenseManagerFrontController(platform);
            InitializeMappers();

            return true;
        }

        #endregion

        #region command methods

        /// <summary>
        /// Lets handlers pass context.Metadata without checking it for null themselves.
        /// </summary>
        private bool GetReturnReferenceValue(ICommandMetadata commandMetadata)
        {
            if (commandMetadata == null)
            {
                return _defaultReturnReferenceValue;
            }

            return commandMetadata.ReturnReference;
        }

        [PluginCommandHandler("GetLicenseInfo")]
        public DtoOperationResult GetLicenseInfo(ICommandExecutionContext context)
        {
            try
            {
                DtoStorageNodeLicense license = FrontController.GetLicenseInfo();
                DtoLicenseInfo dtoLicense = _componentsModelMapper.Map<DtoLicenseInfo>(license);
                // Capacity queries run only when a license was found for the local node.
                if (license != null)
                {
                    dtoLicense.UsedCapacity = FrontController.GetStorageUsedCapacity();
                    dtoLicense.UsedMiverelVsanCapacity = FrontController.GetUsedMiverelVsanCapacity();
                }

                return new DtoOperationResult(true, MSG_SUCCESS_OPERATION, dtoLicense, GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger.Debug("Stack Trace: " + ex.StackTrace);
                // Here the operation itself is marked unsuccessful, unlike the activate and delete
                // handlers.
                return new DtoOperationResult(false, ex.Message, true);
            }
        }

        [PluginCommandHandler("ActivateLicense")]
        public DtoOperationResult ActivateLicense(DtoLicenseApply dtoLicenseApply, ICommandExecutionContext context)
        {
            try
            {
                var result = FrontController.ActivateLicense(dtoLicenseApply);
                var dtoResult = _componentsModelMapper.Map<DtoActivateLicenseOperationResult>(result);
                return new DtoOperationResult(true, MSG_SUCCESS_OPERATION, dtoResult, GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                // Errors travel inside the payload while the outer operation still reports
                // success, so callers must check the payload's Success flag.
                return new DtoOperationResult(true, MSG_SUCCESS_OPERATION,
                    new DtoActivateLicenseOperationResult { Success = false, Message = ex.Message },
                    GetReturnReferenceValue(context.Metadata));

            }
        }

        [PluginCommandHandler("DeleteLicense")]
        public DtoOperationResult DeleteLicense(ICommandExecutionContext context)
        {
            try
            {
                var result = FrontController.DeleteLicense();
                var dtoResult = _componentsModelMapper.Map<DtoRemoveLicenseOperationResult>(result);
                return new DtoOperationResult(true, MSG_SUCCESS_OPERATION, dtoResult, GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                // Same pattern as activation: a failure becomes a payload with Success false
                // inside a successful operation.
                return new DtoOperationResult(true, MSG_SUCCESS_OPERATION,
                    new DtoRemoveLicenseOperationResult { Success = false, Message = ex.Message },
                    GetReturnReferenceValue(context.Metadata));

            }
        }

        #endregion

        #region private methods

        private void InitializeMappers()
        {
            // AllowNullCollections keeps null source collections null instead of mapping them to
            // empty ones.
            _componentsModelMapper = new ComponentsModelMapper().BindAutoMappers(new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new PluginAutoMapperProfile());
                cfg.AllowNullCollections = true;
            }));
        }

        #endregion
    }
}
