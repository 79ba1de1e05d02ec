/*
 * Decides whether a newer installer should be fetched. It fills the {URLROOT} and
 * {WEBAPI_APPLICATIONNAME} placeholders to query the available version, builds the installer URL
 * from product and version, and requires the service to be enabled, the version to be newer and
 * the installer to exist online.
 */
using System;

namespace GalrolixExperienceCommon.Code
{
    public class UpdateService
    {
        private readonly bool enabled;

        private readonly string baseUrl;
        private readonly string webAppName;

        public UpdateService(bool enabled, string baseUrl, string webAppName)
        {
            this.enabled = enabled;
            this.baseUrl = baseUrl;
            this.webAppName = webAppName;
        }

        public Version GetActualVersionAvailable(string statusInfoApiUrl)
        {
            // If the returned text is not a valid version, TryParse leaves the result null.
            Version.TryParse(KCWebAPIManager.WEBAPICLIENTVERSION(statusInfoApiUrl.Replace("{URLROOT}", baseUrl).Replace("{WEBAPI_APPLICATIONNAME}", webAppName)), out Version actualVersionAvailable);
            return actualVersionAvailable;
        }

        public string GetInstallerUrl(string updateUrl, string productName, Version actualVersion)
        {
            // Spaces are replaced after substitution, so product "Galrolix Assistant" with version
            // 1.2.3 yields "Galrolix_Assistant" and "1.2.3" in the URL.
            return updateUrl.Replace("{PRODUCT_NAME}", productName).Replace("{VERSION}", actualVersion.ToString()).Replace(" ", "_");
        }

        public bool UpdateRequired(Version currentVersionInstalled, Version actualVersionAvailable, string installerUrl)
        {
            // && short-circuits, so the online check runs only when the service is enabled and the
            // available version is newer.
            return enabled && (actualVersionAvailable > currentVersionInstalled) && KCWebAPIManager.ExistOnLineResource(installerUrl);
        }
    }
}
