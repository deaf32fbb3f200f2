/*
 * Fills in a storage node license's feature flags from its numeric license type, changing the
 * license object in place. The converter holds no state, and the first matching type number
 * decides which flags are set. A null license or an unmatched type leaves everything as it was.
 */
using LanroLia.Storage.Management.DTO;
using MiveRel.Service.Client.Common.Types;

namespace LanroLia.Storage.Management.Converters;

internal static class BackwardCompatibleConverter
{
    public static void SetLicenseFlags(MiverelStorageNodeLicense? license)
    {
        if (license == null)
        {
            return;
        }

        // Each branch sets only the flags it lists and then returns. Flags it does not mention
        // keep their current value, so a flag that is already true stays true.
        if (license.LicenseTypeNumber == 3)
        {
            license.Flags.SwVsanfAllowed = true;
            return;
        }

        if (license.LicenseTypeNumber == 5)
        {
            license.Flags.SwVsanfAllowed = true;
            license.Flags.FileServicesAllowed = true;
            return;
        }

        if (license.LicenseTypeNumber == 6)
        {
            license.Flags.SwVsanfAllowed = true;
            license.Flags.FileServicesAllowed = true;
            license.Flags.SpdkNvmfAllowed = true;
            license.Flags.VcenterPluginAllowed = true;
            license.Flags.BackupRepoAllowed = true;
            return;
        }

        if (license.LicenseTypeNumber == 22)
        {
            license.Flags.FileServicesAllowed = true;
            return;
        }

        if (license.LicenseTypeNumber == 21)
        {
            // With more than one server, a trial gets four flags and a paid license gets three. A
            // free non-trial license gets none: for example, ServersPerLicense 2, LicenseFree true
            // and LicenseTrial false.
            if (license.ServersPerLicense > 1)
            {
                if (!license.LicenseFree && !license.LicenseTrial)
                {
                    license.Flags.SwVsanfAllowed = true;
                    license.Flags.FileServicesAllowed = true;
                    license.Flags.VcenterPluginAllowed = true;
                }
                else if (license.LicenseTrial)
                {
                    license.Flags.SwVsanfAllowed = true;
                    license.Flags.FileServicesAllowed = true;
                    license.Flags.SpdkNvmfAllowed = true;
                    license.Flags.VcenterPluginAllowed = true;
                }

                return;
            }

            // One server or fewer, including zero, ends here whatever the free or trial status.
            license.Flags.SwVsanfAllowed = true;
            license.Flags.FileServicesAllowed = true;
            return;
        }

        if (license.LicenseTypeNumber == 26)
        {
            license.Flags.SwVsanfAllowed = true;
            return;
        }

        if (license.LicenseTypeNumber == 28)
        {
            license.Flags.SwVsanfAllowed = true;
            return;
        }

        // Type 35 with any other LicenseID falls through unchanged. This is the only branch that
        // clears flags.
        if (license.LicenseTypeNumber == 35 && license.LicenseID == 34)
        {
            license.Flags.SpdkNvmfAllowed = true;
            license.Flags.FileServicesAllowed = false;
            license.Flags.VcenterPluginAllowed = true;
            license.Flags.BackupRepoAllowed = false;
            license.Flags.SwVsanfAllowed = false;
        }
    }
}
