/*
 * Builds the agent web-service proxy by resolving EFAMAgentWebService.asmx against a base URI and
 * selecting SOAP 1.2.
 */
using System;
using System.Security;
using System.Net.NetworkInformation;

namespace Link.EFAM.Engine.InternalServices
{
    internal static class WSClientProxyFactory
    {
        public static EFAMAgentWebService CreateAgentWSClientProxy(Uri baseUrl)
        {
            if (baseUrl is null)
            {
                throw new ArgumentNullException("baseUrl");
            }

            EFAMAgentWebService webService;
            Uri serviceUrl;

            // Resolution is relative. A base ending in a slash keeps its last path segment; a base
            // without the trailing slash has that segment replaced by the service file name.
            serviceUrl = new Uri(baseUrl, "EFAMAgentWebService.asmx");
            webService = new EFAMAgentWebService(serviceUrl.AbsoluteUri);
            webService.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;

            return webService;
        }
    }
}
