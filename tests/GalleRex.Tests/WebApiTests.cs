using System;
using System.IO;
using GalleRex.Code;
using GalrolixExperienceCommon.Code;
using Xunit;

namespace GalleRex.Tests
{
    /// <summary>
    /// The Web API calls, the internet check and the update decision against the stand-in.
    /// </summary>
    public class WebApiTests
    {
        private const string STATUS = "{URLROOT}{WEBAPI_APPLICATIONNAME}/api/info/status";

        [Fact]
        public void StatusIsReadFromTheServerAndEmptyWhenItIsDown()
        {
            // Only the speed-test switch is changed, so the test can tell it apart from the KEI
            // switch, which stays on.
            using var api = new StandInServer(d => d.Root.Element("Status").Element("KLEOSSPEEDTEST").Value = "DISABLED");
            var status = api.Url("GalrolixWebApi/api/info/status");

            Assert.True(KCWebAPIManager.IsEnabledWebAPIService(status));
            Assert.Equal("2.0.0", KCWebAPIManager.WEBAPIVERSION(status));
            Assert.Equal("1.1.0.0", KCWebAPIManager.WEBAPICLIENTVERSION(status));
            Assert.True(KCWebAPIManager.KEISWITCH_STATUS(status));
            Assert.False(KCWebAPIManager.KLEOSSPEEDTESTSWITCH_STATUS(status));

            // The URL stays the same, but nothing listens any more. Every call must return false
            // or an empty string instead of throwing.
            api.Server.Dispose();
            Assert.False(KCWebAPIManager.IsEnabledWebAPIService(status));
            Assert.Equal(string.Empty, KCWebAPIManager.WEBAPIVERSION(status));
            Assert.Equal(string.Empty, KCWebAPIManager.WEBAPICLIENTVERSION(status));
            Assert.False(KCWebAPIManager.KEISWITCH_STATUS(status));
        }

        [Fact]
        public void SignedCallsPassWithTheMachineKeyAndAreRefusedWithAWrongOne()
        {
            using var api = new StandInServer();
            var key = api.Url("GalrolixWebApi/api/security/key");
            var noKey = api.Url("GalrolixWebApi/api/security/nokey");
            var kei = api.Url("GalrolixWebApi/api/kei");
            var token = api.Url("GalrolixWebApi/api/token/{0}");
            var archive = api.Url("GalrolixWebApi/api/errorsarchive");

            // The expected codes are 7 when user and machine match the data, -2 for another
            // machine, -1 for an unknown user, and -500 when the key endpoint gives no key.
            Assert.Equal(7, KCWebAPIManager.GetKeiValueByCredentials("IT", "Milano", "mrossi", "MACHINE-1", key, kei, "PC1"));
            Assert.Equal(-2, KCWebAPIManager.GetKeiValueByCredentials("IT", "Milano", "mrossi", "MACHINE-2", key, kei, "PC1"));
            Assert.Equal(-1, KCWebAPIManager.GetKeiValueByCredentials("IT", "Milano", "nobody", "MACHINE-1", key, kei, "PC1"));
            Assert.Equal(-500, KCWebAPIManager.GetKeiValueByCredentials("IT", "Milano", "mrossi", "MACHINE-1", noKey, kei, "PC1"));

            Assert.True(KCWebAPIManager.IsValidToken("12345", key, token, "PC1", "MACHINE-1"));
            Assert.False(KCWebAPIManager.IsValidToken("54321", key, token, "PC1", "MACHINE-1"));
            // The nullable result separates the cases. Null means the key could not be obtained,
            // while false means the token was checked and rejected.
            Assert.Null(KCWebAPIManager.IsValidToken("12345", noKey, token, "PC1", "MACHINE-1"));

            var bytes = new byte[] { 80, 75, 3, 4, 1, 2, 3 };
            Assert.False(KCWebAPIManager.SendErrorsArchive("secret", bytes, "ErrorLogs_PC1.ZIP", "12345", noKey, archive, "PC1", "MACHINE-1"));
            Assert.True(KCWebAPIManager.SendErrorsArchive("secret", bytes, "ErrorLogs_PC1.ZIP", "12345", key, archive, "PC1", "MACHINE-1"));
            // Uploaded bytes must arrive unchanged in UploadsDir under the given file name, with a
            // .txt file beside it that records the token.
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(api.Server.UploadsDir, "ErrorLogs_PC1.ZIP")));
            Assert.Contains("Token=12345", File.ReadAllText(Path.Combine(api.Server.UploadsDir, "ErrorLogs_PC1.ZIP.txt")));
            // The token is used up by the upload.
            Assert.False(KCWebAPIManager.IsValidToken("12345", key, token, "PC1", "MACHINE-1"));
            // A second upload with the consumed token is refused even though the key is valid.
            Assert.False(KCWebAPIManager.SendErrorsArchive("secret", bytes, "ErrorLogs_PC1.ZIP", "12345", key, archive, "PC1", "MACHINE-1"));
        }

        [Fact]
        public void OnlineResourceAndInternetConnection()
        {
            using var api = new StandInServer();
            // Files placed in DownloadsDir are served under the /downloads/ path.
            File.WriteAllText(Path.Combine(api.Server.DownloadsDir, "setup.msi"), "msi");
            // A second server is started and disposed only to get a loopback URL that no longer
            // answers.
            using var closed = new StandInServer();
            var unreachable = closed.Url("connectivity");
            closed.Server.Dispose();

            Assert.True(KCWebAPIManager.ExistOnLineResource(api.Url("downloads/setup.msi")));
            Assert.False(KCWebAPIManager.ExistOnLineResource(api.Url("downloads/missing.msi")));
            // The semicolon-separated list counts as connected once any entry answers. Here the
            // first entry fails and the second succeeds.
            Assert.True(KCTestInternetConnectionManager.IsInternetConnected(unreachable + ";" + api.Url("connectivity")));
            // A live host whose path has no such resource still counts as not connected.
            Assert.False(KCTestInternetConnectionManager.IsInternetConnected(unreachable + ";" + api.Url("nothing-here")));
        }

        [Fact]
        public void UpdateIsRequiredOnlyForANewerInstallerOnlineWhenEnabled()
        {
            using var api = new StandInServer();
            var root = api.Url(string.Empty);
            var service = new UpdateService(true, root, "GalrolixWebApi");
            KCWebAPIManager.IsEnabledWebAPIService(root + "GalrolixWebApi/api/info/status");

            var available = service.GetActualVersionAvailable(STATUS);
            var installer = service.GetInstallerUrl(root + "downloads/{PRODUCT_NAME}_{VERSION}.msi", "Remote Support Agent", available);

            Assert.Equal(new Version(1, 1, 0, 0), available);
            Assert.Equal(root + "downloads/Remote_Support_Agent_1.1.0.0.msi", installer);
            Assert.False(service.UpdateRequired(new Version(1, 0, 0, 0), available, installer));
            File.WriteAllText(Path.Combine(api.Server.DownloadsDir, "Remote_Support_Agent_1.1.0.0.msi"), "msi");
            Assert.True(service.UpdateRequired(new Version(1, 0, 0, 0), available, installer));
            // A version equal to the available one is not an update.
            Assert.False(service.UpdateRequired(new Version(1, 1, 0, 0), available, installer));
            // With the first constructor argument false, the same newer-installer case is refused.
            Assert.False(new UpdateService(false, root, "GalrolixWebApi").UpdateRequired(new Version(1, 0, 0, 0), available, installer));
        }
    }
}
