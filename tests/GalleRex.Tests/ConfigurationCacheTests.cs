using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using GalrolixExperienceCommon.Code;
using Xunit;

namespace GalleRex.Tests
{
    /// <summary>
    /// The persistent cache: today's KEI score, the wrong-attempt limits, encryption and integrity.
    /// </summary>
    public class ConfigurationCacheTests : IDisposable
    {
        public ConfigurationCacheTests()
        {
            // File.Delete does not throw when the file is absent, so a first run needs no cache to
            // exist.
            File.Delete(ConfigurationCacheManager.CacheFullName);
        }

        public void Dispose()
        {
            File.Delete(ConfigurationCacheManager.CacheFullName);
        }

        private static int KeiToday(StandInServer api, string userName, string countryCode = "IT")
        {
            return ConfigurationCacheManager.GetKeiValuebyUserNameOfficeToday(countryCode, "Milano", userName, "MACHINE-1", 10, 2,
                api.Url("GalrolixWebApi/api/security/key"), api.Url("GalrolixWebApi/api/kei"), "PC1", null);
        }

        [Fact]
        public void KeiScoreIsCachedForTheDay()
        {
            using var api = new StandInServer();
            // The first call reaches the server and stores 7 for mrossi.
            Assert.Equal(7, KeiToday(api, "mrossi"));

            api.Server.Dispose();
            // With the server stopped, mrossi still gets 7 from today's cache, while lbianchi,
            // never cached, gets -500.
            Assert.Equal(7, KeiToday(api, "mrossi"));
            Assert.Equal(-500, KeiToday(api, "lbianchi"));
        }

        [Fact]
        public void TypedSignInWithoutCountryIsScoredAndCachedForTheDay()
        {
            using var api = new StandInServer();
            Assert.Equal(7, KeiToday(api, "mrossi", null));

            api.Server.Data.Root.Element("KeiScores").Element("Kei").SetAttributeValue("Value", 9);
            // The server now answers 9, but the cached 7 wins for the rest of the day; a null
            // country code is cached as well.
            Assert.Equal(7, KeiToday(api, "mrossi", null));
            // A successful lookup records no wrong attempt, so even a limit of one is not reached.
            Assert.False(ConfigurationCacheManager.IsMaxWrongAttemptGetKeiAchieved(null, 10, 1));
        }

        [Fact]
        public void WrongCredentialsStopTheServerCallsWithinTheMinutes()
        {
            using var api = new StandInServer();
            Assert.Equal(-1, KeiToday(api, "nobody"));
            // One unknown user within 10 minutes is still under the limit of 2; the second one
            // reaches it.
            Assert.False(ConfigurationCacheManager.IsMaxWrongAttemptGetKeiAchieved(null, 10, 2));
            Assert.Equal(-1, KeiToday(api, "nobody"));
            Assert.True(ConfigurationCacheManager.IsMaxWrongAttemptGetKeiAchieved(null, 10, 2));
            // A window of 0 minutes counts no earlier attempt, so the limit is never reached.
            Assert.False(ConfigurationCacheManager.IsMaxWrongAttemptGetKeiAchieved(null, 0, 2));

            // While the limit holds, even a known user is not asked for.
            Assert.Equal(-1, KeiToday(api, "mrossi"));
        }

        [Fact]
        public void WrongTokensReachTheLimitWithinTheMinutes()
        {
            ConfigurationCacheManager.SetOneWrongAttemptTokenInCache(null, 2);
            Assert.False(ConfigurationCacheManager.IsMaxAttemptValidToken(null, 5, 2));
            ConfigurationCacheManager.SetOneWrongAttemptTokenInCache(null, 2);
            // Wrong tokens have their own counter: two reach the token limit but leave the KEI
            // counter at zero.
            Assert.True(ConfigurationCacheManager.IsMaxAttemptValidToken(null, 5, 2));
            Assert.False(ConfigurationCacheManager.IsMaxAttemptValidToken(null, 0, 2));
            Assert.False(ConfigurationCacheManager.IsMaxWrongAttemptGetKeiAchieved(null, 5, 1));
        }

        [Fact]
        public void CacheIsEncryptedUnlessForDevAndResetWhenUnreadable()
        {
            ConfigurationCacheManager.SetOneWrongAttemptTokenInCache("dev", 3);
            // With "dev" the cache is written as plain XML, so it can be loaded directly.
            Assert.NotNull(XDocument.Load(ConfigurationCacheManager.CacheFullName).Root.Element("WrongAttemptsToken"));

            ConfigurationCacheManager.EncryptFileXml();
            // After encryption the file is no longer well-formed XML.
            Assert.Throws<XmlException>(() => XDocument.Load(ConfigurationCacheManager.CacheFullName));
            ConfigurationCacheManager.CheckintegrityCache(null);
            // The integrity check keeps an encrypted but valid cache: the wrong token counted
            // before is still there.
            Assert.True(ConfigurationCacheManager.IsMaxAttemptValidToken(null, 5, 1));

            File.WriteAllText(ConfigurationCacheManager.CacheFullName, "not a cache");
            ConfigurationCacheManager.CheckintegrityCache(null);
            // Content that cannot be read is replaced by a new cache file, which then counts
            // attempts again from zero.
            Assert.NotEqual("not a cache", File.ReadAllText(ConfigurationCacheManager.CacheFullName));
            ConfigurationCacheManager.SetOneWrongAttemptTokenInCache(null, 3);
            Assert.True(ConfigurationCacheManager.IsMaxAttemptValidToken(null, 5, 1));
        }
    }
}
