/*
 * Builds a WebRequest for a URL and HTTP method, routed through the system default proxy with the
 * current user's default credentials.
 */
using log4net;
using System;
using System.Net;
using System.Reflection;

namespace GalleRex.Code
{
    class ClientMachineInfoSupport
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static WebRequest CreateWebRequest(string url, string method)
        {
            // Create sits outside the try, so a malformed or unsupported URL throws to the caller,
            // while any later proxy failure is only logged and the request is still returned,
            // possibly still using GET.
            WebRequest request = WebRequest.Create(url);
            try
            {
                request.Proxy = WebRequest.DefaultWebProxy;
                request.Proxy.Credentials = CredentialCache.DefaultCredentials;
                var proxyUri = request.Proxy.GetProxy(new Uri(url));
                var proxyHost = proxyUri.DnsSafeHost;
                request.Method = method;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return request;
        }
    }
}
