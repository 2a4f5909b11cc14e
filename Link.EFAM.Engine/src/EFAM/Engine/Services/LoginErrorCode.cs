namespace Link.EFAM.Engine.Services
{
    /// <summary>
    /// Why a login failed. Unknown has no message of its own.
    /// </summary>
    public enum LoginErrorCode
    {
        Unknown = 0,
        UserNotFound,
        InactiveUser,
        WrongPassword,
        LDAPNotFound,
        RestrictedIPAddress,
        RestrictedMACAddress,
        DomainNameMismatch,
        PasswordExpired,
        ADAccountExpired
    }
}
