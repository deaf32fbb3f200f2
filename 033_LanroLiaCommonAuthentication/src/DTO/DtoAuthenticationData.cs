/*
 * Carries the credentials for one authentication scheme as a serializable data contract, with two
 * equivalent ways to copy it and a helper that turns text into the scheme enum, falling back to
 * None.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Common.Authentication.DTO;

[Serializable]
[DataContract]
public sealed class DtoAuthenticationData : ICloneable
{
    [DataMember] public EAuthenticationType AuthenticationType = EAuthenticationType.None;
    [DataMember] public string Login = "";
    [DataMember] public string Password = "";
    [DataMember] public string ChapLogin = "";
    [DataMember] public string ChapPassword = "";
    [DataMember] public string MChapName = "";
    [DataMember] public string MChapSecret = "";

    public DtoAuthenticationData() {}

    /// <summary>
    /// Field-by-field copy; a null argument throws NullReferenceException on the first read.
    /// </summary>
    public DtoAuthenticationData(DtoAuthenticationData copyInstance)
    {
        AuthenticationType = copyInstance.AuthenticationType;
        Login = copyInstance.Login;
        Password = copyInstance.Password;
        ChapLogin = copyInstance.ChapLogin;
        ChapPassword = copyInstance.ChapPassword;
        MChapName = copyInstance.MChapName;
        MChapSecret = copyInstance.MChapSecret;
    }

    public object Clone()
    {
        // Shallow copy, equivalent to the copy constructor because every field is an enum or an
        // immutable string.
        return MemberwiseClone();
    }

    public static EAuthenticationType ParseAuthType(string typeString)
    {
        if (string.IsNullOrEmpty(typeString))
        {
            return EAuthenticationType.None;
        }

        // try to parse auth type
        if (Enum.TryParse(typeString, true, out EAuthenticationType loginType))
        {
            // Matching ignores case, and a numeric string such as "7" also succeeds even when no
            // member has that value.
            return loginType;
        }

        // Unrecognised text gives None, indistinguishable from input that really said None.
        return EAuthenticationType.None;
    }
}
