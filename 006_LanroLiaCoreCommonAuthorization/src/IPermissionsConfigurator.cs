/*
 * Declares registration of resource access rules from command descriptions, either one at a time
 * or as a sequence.
 */
using System.Collections.Generic;
using LanroLia.Core.Common.Authorization.DTO;

namespace LanroLia.Core.Common.Authorization
{
    public interface IPermissionsConfigurator
    {
        void RegisterResourceAccessRules(DtoCommandResourceDescription commandDescription);
        void RegisterResourceAccessRules(IEnumerable<DtoCommandResourceDescription> commandsDescriptions);
    }
}
