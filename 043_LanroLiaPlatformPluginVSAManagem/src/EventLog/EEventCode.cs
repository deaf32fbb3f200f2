/*
 * Declares a parameterless delegate type that returns an IStorageAppliance, and the enum of event
 * codes for the plugin's actions, including separate codes for several failed ones.
 */
using System;
using LanroLia.Storage.Management.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    internal delegate IStorageAppliance GetLocalAppliance();

    /// <summary>
    /// Each code is written to the journal as its UInt64 value, numbered from 1 in declaration
    /// order. Inserting or reordering members changes the numbers that get recorded.
    /// </summary>
    internal enum EEventCode : UInt64
    {
        /// <summary>
        /// The explicit 1 leaves 0 unused, so default(EEventCode) matches no named code.
        /// </summary>
        CreatePool = 1,
        EditPool,
        DeletePool,
        CreateStorageVolume,
        CreateVirtualVolume,
        DeleteVirtualVolume,
        ChangeAccessRight,
        UserHasGotExclusiveAccessToVolume,
        ChangeNetworkAdapter,
        ChangeTimeZone,
        ChangeHostName,
        ChangePowerState,
        AllowConnectUserViaSSH,
        ForbidConnectUserViaSSH,
        EnableSSH,
	    GrandSudoPrivileges,
	    RemoveSudoPrivileges,
        ExternalEvent,
        CreateUser,
        EditUser,
        ChangeUserPassword,
        UserAccessChanged,
        UserAccessChangingError,
        RemoveUser,
        CreateUserError,
        RemoveUserError,
        RegisterUserAccessRules,
        CreateGroup,
        EditGroup,
        EditGroupError,
        RemoveGroup,
        RemoveGroupError,
        AvailableNewVersion,
        AddAppliance,
        FileSharesSMBUserAdded,
        FileSharesSMBUserAdditionFailed,
        FileSharesSMBUserRemoved,
        FileSharesSMBUserRemovingFailed,
        FileSharesSMBUserChanged,
        FileSharesSMBUserChangeFailed,
        /// <summary>
        /// EditVirtualVolume is 41 (CreatePool is 1, and each following member adds one). Adding a
        /// code after it keeps every earlier number unchanged.
        /// </summary>
        EditVirtualVolume,
    }
}
