using log4net;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace GalrolixExperienceCommon.Code
{
    /// <summary>
    /// The program's persistent cache: one XML file next to the program, encrypted with AES unless
    /// the forDevNoEncrypt switch is set. It keeps today's KEI scores and the timestamps of wrong
    /// attempts.
    /// </summary>
    public static class ConfigurationCacheManager
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(ConfigurationCacheManager));
        private static readonly object _lockCache = new object();
        private const string CACHE_FILE_NAME = "ConfigurationCache.xml";
        private const string ROOT = "ConfigurationCache";
        private const string KEI_VALUES = "KeiValues";
        private const string WRONG_ATTEMPTS_KEI = "WrongAttemptsKei";
        private const string WRONG_ATTEMPTS_TOKEN = "WrongAttemptsToken";

        /// <summary>
        /// Full name of the cache file. It is not under LOG, which is deleted after each archive.
        /// </summary>
        public static string CacheFullName
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CACHE_FILE_NAME);
            }
        }

        #region Integrity

        /// <summary>
        /// Checks that the cache can be read; a cache that cannot is reset.
        /// </summary>
        /// <param name="forDevNoEncrypt">Not null: the cache is plain XML.</param>
        public static void CheckintegrityCache(string forDevNoEncrypt)
        {
            lock (_lockCache)
            {
                try
                {
                    _Load(forDevNoEncrypt);
                }
                catch (Exception ex)
                {
                    logger.Error("The cache cannot be read and is reset", ex);
                    _Save(new XDocument(new XElement(ROOT)), forDevNoEncrypt);
                }
            }
        }

        /// <summary>
        /// Encrypts in place a cache file that is plain XML.
        /// </summary>
        public static void EncryptFileXml()
        {
            lock (_lockCache)
            {
                try
                {
                    if (File.Exists(CacheFullName))
                    {
                        XDocument plain;
                        try
                        {
                            plain = XDocument.Load(CacheFullName);
                        }
                        catch (Exception)
                        {
                            // Not plain XML: already encrypted.
                            return;
                        }
                        _Save(plain, null);
                        logger.Info("Cache file encrypted");
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }

        #endregion

        #region KEI

        /// <summary>
        /// Gets today's KEI score for the country, office, user and machine: from the cache, else
        /// from the Web API. A score of 0 or more is cached for the day, a -1 is stored as one wrong
        /// attempt, and while the wrong-attempt limit holds the server is not asked (-1).
        /// </summary>
        /// <returns>The score, or one of the negative codes of the Web API (-500: server error).</returns>
        public static int GetKeiValuebyUserNameOfficeToday(string countryCode, string officeName, string userName, string machineId, int incorrectAttemptNumberMinutes, int maxIncorrectAttemptNumber, string urlGetKeyWebApi, string urlGetKei, string machineName, string forDevNoEncrypt)
        {
            var today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var doc = _LoadOrNew(forDevNoEncrypt);
            var cached = _Section(doc, KEI_VALUES).Elements("KeiValue").FirstOrDefault(a =>
                (string)a.Attribute("Date") == today
                && (string)a.Attribute("CountryCode") == (countryCode ?? string.Empty)
                && (string)a.Attribute("OfficeName") == (officeName ?? string.Empty)
                && (string)a.Attribute("UserName") == (userName ?? string.Empty)
                && (string)a.Attribute("MachineId") == (machineId ?? string.Empty));
            if (cached != null)
            {
                logger.Info("KEI value read from the cache");
                return (int)cached.Attribute("Value");
            }

            if (IsMaxWrongAttemptGetKeiAchieved(forDevNoEncrypt, incorrectAttemptNumberMinutes, maxIncorrectAttemptNumber))
            {
                logger.Warn("Maximum number of wrong attempts reached: the KEI value is not requested");
                return -1;
            }

            int result;
            try
            {
                result = KCWebAPIManager.GetKeiValueByCredentials(countryCode, officeName, userName, machineId, urlGetKeyWebApi, urlGetKei, machineName);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return -500;
            }

            lock (_lockCache)
            {
                doc = _LoadOrNew(forDevNoEncrypt);
                if (result >= 0)
                {
                    var keiValues = _Section(doc, KEI_VALUES);
                    // Only today's scores are kept.
                    keiValues.Elements("KeiValue").Where(a => (string)a.Attribute("Date") != today).Remove();
                    keiValues.Add(new XElement("KeiValue",
                        new XAttribute("Date", today),
                        new XAttribute("CountryCode", countryCode ?? string.Empty),
                        new XAttribute("OfficeName", officeName ?? string.Empty),
                        new XAttribute("UserName", userName ?? string.Empty),
                        new XAttribute("MachineId", machineId ?? string.Empty),
                        new XAttribute("Value", result)));
                }
                else if (result == -1)
                {
                    _AddWrongAttempt(doc, WRONG_ATTEMPTS_KEI, maxIncorrectAttemptNumber);
                }
                _SaveLogged(doc, forDevNoEncrypt);
            }
            return result;
        }

        /// <summary>
        /// True when maxNumberIncorrectAttempt wrong credentials fall within the last minutes.
        /// </summary>
        public static bool IsMaxWrongAttemptGetKeiAchieved(string forDevNoEncrypt, int incorrectAttemptNumberMinutes, int maxNumberIncorrectAttempt)
        {
            return _IsMaxAttempt(forDevNoEncrypt, WRONG_ATTEMPTS_KEI, incorrectAttemptNumberMinutes, maxNumberIncorrectAttempt);
        }

        #endregion

        #region Token

        /// <summary>
        /// True when maxNumberIncorrectAttempt wrong tokens fall within the last minutes.
        /// </summary>
        public static bool IsMaxAttemptValidToken(string forDevNoEncrypt, int numberMinutesIncorrectAttempt, int maxNumberIncorrectAttempt)
        {
            return _IsMaxAttempt(forDevNoEncrypt, WRONG_ATTEMPTS_TOKEN, numberMinutesIncorrectAttempt, maxNumberIncorrectAttempt);
        }

        /// <summary>
        /// Stores one wrong token attempt; only the last maxNumberIncorrectAttempt are kept.
        /// </summary>
        public static void SetOneWrongAttemptTokenInCache(string forDevNoEncrypt, int maxNumberIncorrectAttempt)
        {
            lock (_lockCache)
            {
                var doc = _LoadOrNew(forDevNoEncrypt);
                _AddWrongAttempt(doc, WRONG_ATTEMPTS_TOKEN, maxNumberIncorrectAttempt);
                _SaveLogged(doc, forDevNoEncrypt);
            }
        }

        #endregion

        #region Attempts

        private static bool _IsMaxAttempt(string forDevNoEncrypt, string section, int minutes, int max)
        {
            var from = DateTime.UtcNow.AddMinutes(-minutes);
            var attempts = _Section(_LoadOrNew(forDevNoEncrypt), section).Elements("Attempt")
                .Count(a => DateTime.Parse(a.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) >= from);
            return attempts >= max;
        }

        private static void _AddWrongAttempt(XDocument doc, string section, int max)
        {
            var attempts = _Section(doc, section);
            attempts.Add(new XElement("Attempt", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture)));
            var all = attempts.Elements("Attempt").ToList();
            foreach (var old in all.Take(all.Count - Math.Max(max, 1)))
            {
                old.Remove();
            }
        }

        #endregion

        #region SpeedTest

        /// <summary>
        /// Stores the last result of one speed-test kind ("Galrolix" or "Internet") with the
        /// current time, replacing the previous one.
        /// </summary>
        internal static void SetSpeedTestResult(string forDevNoEncrypt, string kind, XElement result)
        {
            lock (_lockCache)
            {
                var doc = _LoadOrNew(forDevNoEncrypt);
                var section = _Section(doc, "SpeedTest" + kind);
                section.RemoveAll();
                section.Add(new XAttribute("DateTime", DateTime.UtcNow), result);
                _SaveLogged(doc, forDevNoEncrypt);
            }
        }

        /// <summary>
        /// The last stored result of one speed-test kind and its time (UTC), or null.
        /// </summary>
        internal static XElement GetSpeedTestResult(string forDevNoEncrypt, string kind, out DateTime dateTimeUtc)
        {
            var section = _Section(_LoadOrNew(forDevNoEncrypt), "SpeedTest" + kind);
            var result = section.Elements().FirstOrDefault();
            dateTimeUtc = result == null ? DateTime.MinValue : ((DateTime)section.Attribute("DateTime")).ToUniversalTime();
            return result;
        }

        #endregion

        #region File

        /// <summary>
        /// Reads the cache; a missing file is an empty cache, an unreadable one is logged and read
        /// as empty.
        /// </summary>
        internal static XDocument _LoadOrNew(string forDevNoEncrypt)
        {
            lock (_lockCache)
            {
                try
                {
                    return _Load(forDevNoEncrypt);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    return new XDocument(new XElement(ROOT));
                }
            }
        }

        internal static void _SaveLogged(XDocument doc, string forDevNoEncrypt)
        {
            try
            {
                _Save(doc, forDevNoEncrypt);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        internal static XElement _Section(XDocument doc, string name)
        {
            var section = doc.Root.Element(name);
            if (section == null)
            {
                section = new XElement(name);
                doc.Root.Add(section);
            }
            return section;
        }

        private static XDocument _Load(string forDevNoEncrypt)
        {
            if (!File.Exists(CacheFullName))
            {
                return new XDocument(new XElement(ROOT));
            }
            var bytes = File.ReadAllBytes(CacheFullName);
            if (forDevNoEncrypt == null)
            {
                bytes = _Crypt(bytes, false);
            }
            using (var stream = new MemoryStream(bytes))
            {
                var doc = XDocument.Load(stream);
                if (doc.Root == null || doc.Root.Name != ROOT)
                {
                    throw new InvalidDataException("Unexpected cache root");
                }
                return doc;
            }
        }

        private static void _Save(XDocument doc, string forDevNoEncrypt)
        {
            var bytes = Encoding.UTF8.GetBytes(doc.ToString());
            if (forDevNoEncrypt == null)
            {
                bytes = _Crypt(bytes, true);
            }
            File.WriteAllBytes(CacheFullName, bytes);
        }

        /// <summary>
        /// AES with a key derived from the machine and user names; the random IV leads the
        /// encrypted bytes.
        /// </summary>
        private static byte[] _Crypt(byte[] data, bool encrypt)
        {
            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\\" + Environment.UserName));
                if (encrypt)
                {
                    aes.GenerateIV();
                    using (var encryptor = aes.CreateEncryptor())
                    {
                        var encrypted = encryptor.TransformFinalBlock(data, 0, data.Length);
                        return aes.IV.Concat(encrypted).ToArray();
                    }
                }
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }

        #endregion
    }
}
