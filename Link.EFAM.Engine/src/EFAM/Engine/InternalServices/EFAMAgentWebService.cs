/*
 * Calls the agent web service over SOAP: each method passes its own name and its arguments to the
 * inherited Invoke, which sends the request to Url synchronously and returns the response values,
 * and the method then casts the first value to its return type. The void methods ignore the
 * response. Namespace ties together the SOAP action, the message elements and the data classes'
 * XmlType.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace Link.EFAM.Engine.InternalServices
{
    /// <summary>
    /// Client proxy of the agent web service (EFAMAgentWebService.asmx): document/literal,
    /// wrapped, synchronous calls only.
    /// </summary>
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "EFAMAgentWebServiceSoap", Namespace = EFAMAgentWebService.Namespace)]
    public partial class EFAMAgentWebService : SoapHttpClientProtocol
    {
        /// <summary>
        /// The data classes use this value in their XmlType, so changing it here changes their XML
        /// namespace as well, and it must still match the service.
        /// </summary>
        public const string Namespace = "http://tempuri.org/";

        /// <summary>
        /// Url is the full endpoint address; it is not checked here, so a bad address fails only on
        /// the first call.
        /// </summary>
        public EFAMAgentWebService(string url)
        {
            this.Url = url;
        }

        /// <summary>
        /// The SOAP action is Namespace plus the method name, and the request is wrapped in an
        /// element named after the method, so the C# method name, the string passed to Invoke and
        /// the service's operation must all match.
        /// </summary>
        [SoapDocumentMethod(Namespace + "WriteLog", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void WriteLog(string userId, string src, string dest, string action, string ip)
        {
            // Arguments go in the order of the method's parameters; the action travels as a
            // string, not as a FileAction.
            this.Invoke("WriteLog", new object[] { userId, src, dest, action, ip });
        }

        [SoapDocumentMethod(Namespace + "GetShareDriveList", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ShareDrive[] GetShareDriveList()
        {
            object[] results = this.Invoke("GetShareDriveList", new object[0]);
            // Invoke returns the response's values in order, and element 0 holds the return value.
            return (ShareDrive[])results[0];
        }

        [SoapDocumentMethod(Namespace + "GetUserDriveListByUserID", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public UserDrive[] GetUserDriveListByUserID(string userId)
        {
            object[] results = this.Invoke("GetUserDriveListByUserID", new object[] { userId });
            return (UserDrive[])results[0];
        }

        [SoapDocumentMethod(Namespace + "ChangePwd", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool ChangePwd(string userId, string password)
        {
            object[] results = this.Invoke("ChangePwd", new object[] { userId, password });
            return (bool)results[0];
        }

        [SoapDocumentMethod(Namespace + "GetFileLogList", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public FileLog[] GetFileLogList(string drivePath, string userId, string fileName, string action, string beginDate, string endDate)
        {
            // The begin and end dates travel as strings, so the caller supplies them already
            // formatted as text.
            object[] results = this.Invoke("GetFileLogList", new object[] { drivePath, userId, fileName, action, beginDate, endDate });
            return (FileLog[])results[0];
        }

        [SoapDocumentMethod(Namespace + "DeletePrivateRecyBinFile", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void DeletePrivateRecyBinFile(string userId)
        {
            this.Invoke("DeletePrivateRecyBinFile", new object[] { userId });
        }

        [SoapDocumentMethod(Namespace + "GetPermissionListByUserID", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public EFAMPermission[] GetPermissionListByUserID(string userId)
        {
            object[] results = this.Invoke("GetPermissionListByUserID", new object[] { userId });
            return (EFAMPermission[])results[0];
        }

        /// <summary>
        /// The lower-case name must stay exactly as it is, because Invoke finds this method by that
        /// name and the SOAP action is built from it.
        /// </summary>
        [SoapDocumentMethod(Namespace + "getServerProfile", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ServerProfile getServerProfile()
        {
            object[] results = this.Invoke("getServerProfile", new object[0]);
            return (ServerProfile)results[0];
        }

        [SoapDocumentMethod(Namespace + "GetFolderSetValueList", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetFolderSetValueList()
        {
            object[] results = this.Invoke("GetFolderSetValueList", new object[0]);
            return (string[])results[0];
        }

        [SoapDocumentMethod(Namespace + "GetManagerList", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public UserInfo[] GetManagerList(string path)
        {
            // The path is sent unchanged; this proxy does no normalising.
            object[] results = this.Invoke("GetManagerList", new object[] { path });
            return (UserInfo[])results[0];
        }
    }
}
