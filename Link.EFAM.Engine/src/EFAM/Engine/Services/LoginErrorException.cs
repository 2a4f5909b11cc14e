/*
 * Exception that carries a LoginErrorCode, with a message chosen from resource strings by that
 * code. The message is picked before the base constructor runs, and the code stays readable
 * through ErrorCode.
 */
using System;
using Link.EFAM.Engine.Properties;

namespace Link.EFAM.Engine.Services
{
    public class LoginErrorException : Exception
    {
        private LoginErrorCode m_errorCode;

        public LoginErrorCode ErrorCode
        {
            get
            {
                return m_errorCode;
            }
        }

        public LoginErrorException(LoginErrorCode errorCode)
            : base(GetMessage(errorCode))
        {
            m_errorCode = errorCode;
        }

        /// <summary>
        /// Static because it runs in the base constructor call, before the instance exists. Nine
        /// codes have messages; any other value gives an empty message, while ErrorCode still holds
        /// the value.
        /// </summary>
        private static String GetMessage(LoginErrorCode errorCode)
        {
            switch (errorCode)
            {
                case LoginErrorCode.UserNotFound:
                    return Resources.Error_UserNotFound;

                case LoginErrorCode.InactiveUser:
                    return Resources.Error_InactiveUser;

                case LoginErrorCode.WrongPassword:
                    // WrongPassword uses the resource named Error_InvalidPassword.
                    return Resources.Error_InvalidPassword;

                case LoginErrorCode.LDAPNotFound:
                    return Resources.Error_LDAPNotFound;

                case LoginErrorCode.RestrictedIPAddress:
                    return Resources.Error_RestrictedIPAddress;

                case LoginErrorCode.RestrictedMACAddress:
                    return Resources.Error_RestrictedMACAddress;

                case LoginErrorCode.DomainNameMismatch:
                    return Resources.Error_DomainNameMismatch;

                case LoginErrorCode.PasswordExpired:
                    return Resources.Error_PasswordExpired;

                case LoginErrorCode.ADAccountExpired:
                    return Resources.Error_ADAccountExpired;

                default:
                    return String.Empty;
            }
        }
    }
}
