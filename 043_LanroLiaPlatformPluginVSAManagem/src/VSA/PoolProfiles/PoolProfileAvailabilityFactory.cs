/*
 * Builds the availability record for one pool profile on a node from the target devices, the
 * profile rules and the candidate layouts. The record is marked disabled when there are no layouts
 * or the rules suggest no disks. Its identifier comes from the profile type and device info.
 */
using LanroLia.Storage.Management.DTO;
using LanroLia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    internal class PoolProfileAvailabilityFactory : IPoolProfileAvailabilityFactory
    {
        public PoolAvailableConfigurationAvailability Create(PoolProfileType profileType, TargetDevicesInfo targetDevicesInfo, ProfilesConfigurationRules profileRules, IEnumerable<AvailablePoolLayout> availablePoolLayouts, string nodeId)
        {
            // Without target devices there is no profile to describe, so null is returned instead
            // of a record.
            if(targetDevicesInfo == null)
            {
                return null;
            }

            // Null rules or a null suggested layout count as no disks and disable the profile.
            bool disabled = availablePoolLayouts.Any() == false || profileRules?.SuggestedPoolLayout?.AvailableDisks.Any() != true;

            bool suggested = profileRules?.IsRecommended ?? false;

            string stringProfileId = GeneretaProfileGuid(profileType, targetDevicesInfo).ToString();

            return new PoolAvailableConfigurationAvailability()
            {
                ProfileId = stringProfileId,
                ProfileType = profileType,
                TargetDevicesInfo = targetDevicesInfo,
                Disabled = disabled,
                Suggested = suggested,
                AvailablePoolLayouts = availablePoolLayouts,
                SuggestedPoolLayout = profileRules?.SuggestedPoolLayout,
                NodeId = nodeId
            };
        }

        private Guid GeneretaProfileGuid(PoolProfileType profileType, TargetDevicesInfo targetDevicesInfo)
        {
            // The profile type, media type and slot number are joined with no separator to form
            // the key passed to GuidHelper.
            return GuidHelper.GetGuid($"{profileType}{targetDevicesInfo.MediaType}{targetDevicesInfo.SlotNumber}");
        }
    }
}
