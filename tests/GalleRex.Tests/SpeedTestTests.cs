using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GalrolixExperienceCommon.Code;
using Xunit;

namespace GalleRex.Tests
{
    /// <summary>
    /// The Galrolix and internet speed tests against the stand-in, and their cached results.
    /// </summary>
    public class SpeedTestTests : IDisposable
    {
        public SpeedTestTests()
        {
            File.Delete(ConfigurationCacheManager.CacheFullName);
        }

        public void Dispose()
        {
            File.Delete(ConfigurationCacheManager.CacheFullName);
        }

        private static bool GalrolixTest(StandInServer api, int minDownload, string forDevNoEncrypt)
        {
            return KcGalrolixSpeedTestManager.IsMinimumSpeedTest(api.Url("GalrolixWebApi/api/security/key"),
                api.Url("GalrolixWebApi/api/speedtest/download"), api.Url("GalrolixWebApi/api/speedtest/upload"),
                200000, 200000, 30, minDownload, 0, 10, "PC1", "MACHINE-1", forDevNoEncrypt);
        }

        [Fact]
        public void GalrolixTestStoresTheMeasuredResult()
        {
            using var api = new StandInServer();
            // A minimum of 0 is always met, so this checks only that a measurement happened and
            // was stored.
            Assert.True(GalrolixTest(api, 0, null));
            var measured = KcGalrolixSpeedTestManager.CurrentInfoResultSpeedTestGalrolix;
            Assert.True(measured.DownloadSpeed > 0 && measured.UploadSpeed > 0);

            var cached = new InfoResultSpeedTest("");
            // Filled from the cache because the result is younger than 10 minutes.
            Assert.True(KcGalrolixSpeedTestManager.CacheNotObsoleteInfoSpeedTestGalrolix(cached, 10, null));
            Assert.Equal(measured.DownloadSpeed, cached.DownloadSpeed);
            Assert.Equal(measured.UploadSpeed, cached.UploadSpeed);

            // The fresh cached result is reused and checked against the new minimum.
            Assert.False(GalrolixTest(api, int.MaxValue, null));
            Assert.Equal(measured.DownloadSpeed, KcGalrolixSpeedTestManager.CurrentInfoResultSpeedTestGalrolix.DownloadSpeed);
        }

        [Fact]
        public void CachedResultOlderThanTheMinutesIsRefused()
        {
            using var api = new StandInServer();
            // With "1" the cache stays plain XML, so the test can edit it below.
            GalrolixTest(api, 0, "1");
            // A window of 0 minutes makes any cached result obsolete.
            Assert.False(KcGalrolixSpeedTestManager.CacheNotObsoleteInfoSpeedTestGalrolix(new InfoResultSpeedTest(""), 0, "1"));

            var doc = XDocument.Load(ConfigurationCacheManager.CacheFullName);
            // Backdates the cached result by 11 minutes.
            doc.Root.Element("SpeedTestGalrolix").SetAttributeValue("DateTime", DateTime.UtcNow.AddMinutes(-11));
            doc.Save(ConfigurationCacheManager.CacheFullName);
            var cached = new InfoResultSpeedTest("");
            Assert.False(KcGalrolixSpeedTestManager.CacheNotObsoleteInfoSpeedTestGalrolix(cached, 10, "1"));
            // A result too old for 10 minutes is refused, yet its values are still copied into the
            // object; with 12 minutes the same result is accepted.
            Assert.True(cached.DownloadSpeed > 0);
            Assert.True(KcGalrolixSpeedTestManager.CacheNotObsoleteInfoSpeedTestGalrolix(cached, 12, "1"));
        }

        [Fact]
        public void InternetTestUsesAServerOfTheRequestedCountry()
        {
            using var api = new StandInServer();
            Assert.True(KcSpeedTestManager.IsMinimumSpeedTest("Italy", 0, 0, api.Url("speedtest/config"), api.Url("speedtest/servers"), 10, "1"));
            var measured = KcSpeedTestManager.CurrentInfoResultSpeedTestInternet;
            Assert.Equal(("Milano", "Italy", "127.0.0.1", "Stand-in Telecom"), (measured.Server, measured.Country, measured.IP, measured.ISP));
            Assert.True(measured.DownloadSpeed > 0 && measured.UploadSpeed > 0);

            var cached = new InfoResultSpeedTestInternet();
            Assert.True(KcSpeedTestManager.CacheNotObsoleteInfoSpeedTest(cached, 10, "1"));
            Assert.Equal((measured.DownloadSpeed, measured.Server, measured.Latency), (cached.DownloadSpeed, cached.Server, cached.Latency));
            Assert.NotNull(cached.DateTimeCached);

            // Minutes 0: measured again, on a German server, below the minimum.
            Assert.False(KcSpeedTestManager.IsMinimumSpeedTest("Germany", int.MaxValue, 0, api.Url("speedtest/config"), api.Url("speedtest/servers"), 0, "1"));
            Assert.Contains(KcSpeedTestManager.CurrentInfoResultSpeedTestInternet.Server, new[] { "Frankfurt", "Berlin" });
            Assert.Equal("Germany", KcSpeedTestManager.CurrentInfoResultSpeedTestInternet.Country);
        }
    }
}
