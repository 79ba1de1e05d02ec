using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace GalrolixExperienceCommon.Code
{
    using log4net;
    using System.Globalization;

    /// <summary>
    /// Manager that provides methods to interact with Galrolix Web API.
    /// </summary>
    public class KCWebAPIManager
    {
        private static readonly ILog logger = log4net.LogManager.GetLogger(typeof(KCWebAPIManager));
        private static string _XMLInfoWebApi = string.Empty;

        private static string GetKeykcWebApiHashCode(string urlGetKey, string machineName, string machineId)
        {
            // The key text is the server key plus "!" and today's UTC date, e.g. "abc!2024/05/01"
            // with invariant culture, so the hash changes at UTC midnight and matches across
            // client locales.
            var keywebApi = GetKeykcWebApi(urlGetKey, machineName, machineId) + "!" + DateTime.UtcNow.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);

            using (MD5 md5Hash = MD5.Create())
            {
                // The header carries only this MD5 digest, never the raw key.
                return HashCodeManager.GetMd5Hash(md5Hash, keywebApi);
            }
        }

        private static string GetKeykcWebApi(string urlGetKey, string machineName, string machineId)
        {
            var result = string.Empty;

            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var headers = httpClient.DefaultRequestHeaders;
                    headers.Add("hostNameKC", machineName);
                    headers.Add("machineIdKC", machineId);
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    var response = httpClient.GetAsync(urlGetKey).Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        logger.Error($"{(int)response.StatusCode} ({response.ReasonPhrase})");
                        // "0" stands for a key the server did not return. It is still hashed, so
                        // the later call goes out with a header the server can reject.
                        result = "0"; // not found on server
                        return result;
                    }
                    // The service returns a JSON string, so the surrounding quotes are trimmed to
                    // get the bare key.
                    result = response.Content.ReadAsStringAsync().Result.Trim('"');
                }
            }
            catch (Exception ex)
            {
                // On an exception the result stays empty, and the empty key is hashed with the
                // date like any other.
                logger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Adds the security headers.
        /// </summary>
        /// <param name="headers"></param>
        private static void AddSecurityHeaders(System.Net.Http.Headers.HttpRequestHeaders headers, string urlGetKeyWebApi, string machineName, string machineId)
        {
            // Each signed request first fetches the key over a separate request, so one call to
            // the service costs two round trips.
            headers.Add("hostNameKC", machineName);
            headers.Add("machineIdKC", machineId);
            // This must run after the identity headers are added, because the key request sends
            // the same machine name and id.
            headers.Add("KCWEBAPIKEY", GetKeykcWebApiHashCode(urlGetKeyWebApi, machineName, machineId));
        }

        /// <summary>
        /// Gets the download speed of Galrolix (in Mbps).
        /// </summary>
        /// <returns></returns>
        public static double GetDownloadSpeedOfGalrolix(string urlGetKeyWebApi, string urlHostGalrolixServiceTestDownload, TimeSpan timeOutSpeedTestGalrolix, int preGalrolixSpeedDownloadSize, string machineName, string machineId)
        {
            var result = 0.0;
            byte[] packet = null;
            var watch = new Stopwatch();
            watch.Reset();
            var elapsedSeconds = 0.0;

            using (var httpClient = new HttpClient())
            {
                httpClient.Timeout = timeOutSpeedTestGalrolix;
                httpClient.BaseAddress = new Uri(urlHostGalrolixServiceTestDownload);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The server reads the payload size from this header instead of the query string.
                httpClient.DefaultRequestHeaders.Add("size", Convert.ToString(preGalrolixSpeedDownloadSize));
                AddSecurityHeaders(httpClient.DefaultRequestHeaders, urlGetKeyWebApi, machineName, machineId);
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // Timing starts before the request and stops after the body is read, so it
                // includes the key request, connection setup and full transfer.
                watch.Start();
                var response = httpClient.GetAsync(string.Empty).Result;
                if (!response.IsSuccessStatusCode)
                {
                    logger.Error($"{(int)response.StatusCode} ({response.ReasonPhrase})");
                    // A failed response returns 0.0, which callers cannot tell apart from a
                    // measured speed of zero.
                    return result;
                }
                // Length is taken after ASCII encoding, so each character of the body counts as
                // one byte.
                packet = Encoding.ASCII.GetBytes(response.Content.ReadAsStringAsync().Result);
                watch.Stop();
                elapsedSeconds = watch.ElapsedMilliseconds / 1000.0;

                // Under one millisecond rounds to 0, and dividing by zero would give infinity. The
                // floor of 0.1 s keeps the result finite.
                if (elapsedSeconds.Equals(0)) { elapsedSeconds = 0.1; }
            }

            // Example: 1,048,576 bytes times 8 is 8,388,608 bits, divided by 1024 is 8192 kbit,
            // over 2 s is 4096 kbit/s.
            result = (packet.Length * 8) / 1024 / elapsedSeconds;

            // Continuing the example, 4096 / 1024 gives 4.0 Mbps, rounded to two decimals.
            return Math.Round(result / 1024, 2);
        }

        /// <summary>
        /// Gets the upload speed of Galrolix (in Mbps).
        /// </summary>
        /// <returns></returns>
        public static double GetUploadSpeedOfGalrolix(string urlGetKeyWebApi, string urlHostGalrolixServiceTestUpload, TimeSpan timeOutSpeedTestGalrolix, int preKlesSpeedUploadSize, string machineName, string machineId)
        {
            var result = 0.0;
            // The packet size is the number of bytes uploaded. Zero sends an empty part, and a
            // negative size throws here.
            byte[] packet = new byte[preKlesSpeedUploadSize];
            var random = new Random();
            // Random bytes keep compression along the path from shrinking the payload and
            // inflating the measured speed.
            random.NextBytes(packet);
            var watch = new Stopwatch();
            watch.Reset();
            var elapsedSeconds = 0.0;

            using (var httpClient = new HttpClient())
            {
                httpClient.Timeout = timeOutSpeedTestGalrolix;
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                AddSecurityHeaders(httpClient.DefaultRequestHeaders, urlGetKeyWebApi, machineName, machineId);
                var formDataContent = new MultipartFormDataContent();
                var streamContent = new ByteArrayContent(packet);
                streamContent.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/octet-stream");
                // The server reads the upload from the form field named "byteArray".
                formDataContent.Add(streamContent, "byteArray");
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                watch.Start();
                var response = httpClient.PostAsync(urlHostGalrolixServiceTestUpload, formDataContent).Result;
                if (!response.IsSuccessStatusCode)
                {
                    logger.Error($"{(int)response.StatusCode} ({response.ReasonPhrase})");
                    return result;
                }
                // The server answers "true" or "false". Any other body makes Convert.ToBoolean
                // throw, and nothing in this method catches it.
                var uploaded = Convert.ToBoolean(response.Content.ReadAsStringAsync().Result);
                watch.Stop();
                // A refused upload returns 0.0 without a speed, like an HTTP failure.
                if (!uploaded)
                {
                    return result;
                }
                elapsedSeconds = watch.ElapsedMilliseconds / 1000.0;

                if (elapsedSeconds.Equals(0))
                {
                    elapsedSeconds = 0.1;
                }
            }

            // This uses the same formula as the download test: bits, then kilobits per second,
            // then Mbps at the return.
            result = (packet.Length * 8) / 1024 / elapsedSeconds;

            return Math.Round(result / 1024, 2);
        }

        /// <summary>
        /// Gets the kei result value: A number that identify each scenario.
        /// Return -1 = There is no Kei key on service = KeiEnabled tag to DISABLED.
        /// Only used by Galrolix FULL, not by galrolix prerequisite
        /// </summary>
        /// <param name="countryCode">The country code.</param>
        /// <param name="office">Name of the office.</param>
        /// <param name="username">The username.</param>
        /// <param name="machineId">The machine identifier.</param>
        /// <returns></returns>
        public static int GetKeiValueByCredentials(string countryCode, string office, string username, string machineId, string urlGetKeyWebApi, string urlHostKei, string machineName)
        {
            // -1 is returned only when the body parses to -1. A failed response gives -500
            // instead.
            var result = -1;
            var watch = new Stopwatch();
            watch.Reset();
            var elapsedSeconds = 0.0;
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                AddSecurityHeaders(httpClient.DefaultRequestHeaders, urlGetKeyWebApi, machineName, machineId);
                watch.Start();
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // The server expects these form field names. The machine id goes both as a header
                // and in the form.
                HttpContent content = new FormUrlEncodedContent(new Dictionary<string, string>
                        {
                            { "CountryCode", countryCode },
                            { "OfficeName", office },
                            { "UserName", username },
                            { "MachineId", machineId }
                        });

                var response = httpClient.PostAsync(urlHostKei, content).Result;
                if (!response.IsSuccessStatusCode)
                {
                    logger.Error($"{(int)response.StatusCode} ({response.ReasonPhrase})");
                    result = -500; // not key-available on server
                    return result;
                }
                // The body must parse as a 16-bit integer, or the exception propagates to the
                // caller.
                result = Convert.ToInt16(response.Content.ReadAsStringAsync().Result);
                watch.Stop();
                // Integer division truncates, so anything under one second is logged as 0.
                elapsedSeconds = watch.ElapsedMilliseconds / 1000;
                logger.Info("GetKeiValueByCredentials elapsedSeconds = " + elapsedSeconds);
            }
            return result;
        }

        /// <summary>
        /// Determines whether [is valid token] [the specified otp].
        /// </summary>
        /// <param name="otp">The otp.</param>
        /// <returns>
        ///   <c>true</c> if [is valid token] [the specified otp]; otherwise, <c>false</c>.
        /// </returns>
        public static bool? IsValidToken(string otp, string urlGetKeyWebApi, string urlValidToken, string machineName, string machineId)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                AddSecurityHeaders(httpClient.DefaultRequestHeaders, urlGetKeyWebApi, machineName, machineId);
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // urlValidToken is a format string whose {0} receives the token, e.g.
                // ".../token/{0}".
                var response = httpClient.GetAsync(string.Format(urlValidToken, otp)).Result;
                if (!response.IsSuccessStatusCode)
                {
                    logger.Error($"{(int)response.StatusCode} ({response.ReasonPhrase})");
                    // null means the server could not be asked. false means the server judged the
                    // token invalid.
                    return null;
                }
                return Convert.ToBoolean(response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Sends the errors archive.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="errorsArchive">The errors archive.</param>
        /// <param name="fileNameGenerated">The file name generated.</param>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        public static bool SendErrorsArchive(string password, byte[] errorsArchive, string fileNameGenerated, string token, string urlGetKeyWebApi, string urlPostErrorsArchive, string machineName, string machineId)
        {
            var result = false;
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    AddSecurityHeaders(httpClient.DefaultRequestHeaders, urlGetKeyWebApi, machineName, machineId);
                    // The archive password travels as a header next to the body so the server can
                    // open the archive.
                    httpClient.DefaultRequestHeaders.Add("PZIP", password);
                    var streamContent = new ByteArrayContent(errorsArchive);
                    streamContent.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/octet-stream");
                    // FileName and Token go as default headers on this client, not as headers on
                    // the content.
                    httpClient.DefaultRequestHeaders.Add("FileName", fileNameGenerated);
                    httpClient.DefaultRequestHeaders.Add("Token", token);
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    var response = httpClient.PostAsync(urlPostErrorsArchive, streamContent).Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        logger.Error($"{(int)response.StatusCode} ({response.ReasonPhrase})");
                        return false;
                    }
                    result = Convert.ToBoolean(response.Content.ReadAsStringAsync().Result);
                    if (result)
                    {
                        logger.Debug("Token Collected");
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            // This is reached only after an exception. A normal "false" from the server returns
            // earlier without this log.
            logger.Debug("Token Not Collected");
            return result;
        }

        /// <summary>
        /// Determines whether [is enabled kei] [the specified URL information web API].
        /// </summary>
        /// <param name="urlInfoWebApi">The URL information web API.</param>
        /// <returns>
        ///   <c>true</c> if [is enabled kei] [the specified URL information web API]; otherwise, <c>false</c>.
        /// </returns>
        public static bool KEISWITCH_STATUS(string urlInfoWebApi)
        {
            var result = false;
            try
            {
                // This uses the cached document, so the switch reflects the first successful fetch
                // in this process.
                var rawResult = GetInfoWebApi(urlInfoWebApi);

                // "WEBAPI_ALREADYCHECKED" marks a failed fetch. It is not XML, so parsing is
                // skipped and the switch reads as disabled.
                if (!string.IsNullOrEmpty(rawResult) && !rawResult.Equals("WEBAPI_ALREADYCHECKED"))
                {
                    // First throws when no KEI element exists. The catch turns that into false.
                    result = XDocument.Parse(rawResult).Descendants().First(a =>
                        a.Name.LocalName.Equals("KEI", StringComparison.OrdinalIgnoreCase)).Value.ToUpper().Equals("ENABLED");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is enabled galrolix speed test] [the specified URL information web API].
        /// </summary>
        /// <param name="urlInfoWebApi">The URL information web API.</param>
        /// <returns>
        ///   <c>true</c> if [is enabled galrolix speed test] [the specified URL information web API]; otherwise, <c>false</c>.
        /// </returns>
        public static bool KLEOSSPEEDTESTSWITCH_STATUS(string urlInfoWebApi)
        {
            bool result = false;
            try
            {
                string rawResult = GetInfoWebApi(urlInfoWebApi);

                if (!string.IsNullOrEmpty(rawResult) && !rawResult.Equals("WEBAPI_ALREADYCHECKED"))
                {
                    // The lookup ignores case, so the first element named KLEOSSPEEDTEST at any
                    // depth is used, e.g. "enabled" counts as ENABLED.
                    result = XDocument.Parse(rawResult).Descendants().First(a =>
                        a.Name.LocalName.Equals("KLEOSSPEEDTEST", StringComparison.OrdinalIgnoreCase)).Value.ToUpper().Equals("ENABLED");
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Obtains the webapi client version from the NKWebAPiService.
        /// </summary>
        /// <param name="urlInfoWebApi"></param>
        /// <returns></returns>
        public static string WEBAPICLIENTVERSION(string urlInfoWebApi)
        {
            string result = string.Empty;
            try
            {
                string rawResult = GetInfoWebApi(urlInfoWebApi);
                if (!string.IsNullOrEmpty(rawResult) && !rawResult.Equals("WEBAPI_ALREADYCHECKED"))
                {
                    // A missing element or failed fetch leaves the empty string.
                    result = XDocument.Parse(rawResult).Descendants().First(a =>
                        a.Name.LocalName.Equals("ClientVersion", StringComparison.OrdinalIgnoreCase)).Value;
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Obtains the webapi server version from the NKWebAPiService.
        /// </summary>
        /// <param name="urlInfoWebApi"></param>
        /// <returns></returns>
        public static string WEBAPIVERSION(string urlInfoWebApi)
        {
            string result = string.Empty;
            try
            {
                string rawResult = GetInfoWebApi(urlInfoWebApi);
                if (!string.IsNullOrEmpty(rawResult) && !rawResult.Equals("WEBAPI_ALREADYCHECKED"))
                {
                    // The first element named Version in document order wins. Rename or nest
                    // carefully so ClientVersion is not matched, which it cannot be, as local
                    // names compare whole.
                    result = XDocument.Parse(rawResult).Descendants().First(a =>
                        a.Name.LocalName.Equals("Version", StringComparison.OrdinalIgnoreCase)).Value;
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is enabled web API service] [the specified URL information web API].
        /// Checks every time the connection with the service, no using the cache value.
        /// </summary>
        /// <param name="urlInfoWebApi">The URL information web API.</param>
        /// <returns>
        ///   <c>true</c> if [is enabled web API service] [the specified URL information web API]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEnabledWebAPIService(string urlInfoWebApi)
        {
            var result = false;
            try
            {
                // This bypasses the cache and refetches, and that also overwrites the cached
                // document the other switches read.
                var rawResult = GetInfoWebApi(urlInfoWebApi, true);
                if (!string.IsNullOrEmpty(rawResult) && !rawResult.Equals("WEBAPI_ALREADYCHECKED"))
                {
                    // Only a ServiceState of "UP", in any case, counts as enabled.
                    result = XDocument.Parse(rawResult).Descendants().First(a =>
                        a.Name.LocalName.Equals("ServiceState", StringComparison.OrdinalIgnoreCase)).Value.ToUpper().Equals("UP");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Gets the information web API.
        /// Check only once if XMLInfoWebapi is emtpy, ignore checkings once is defined once.
        /// </summary>
        /// <param name="urlInfoWebApi">The URL information web API.</param>
        /// <returns></returns>
        public static string GetInfoWebApi(string urlInfoWebApi)
        {
            // The cache counts as empty only while nothing was stored. A failure stores the
            // marker, so later calls never retry.
            if (string.IsNullOrEmpty(_XMLInfoWebApi))
            {
                try
                {
                    _doCallGetInfoWebAPI(urlInfoWebApi);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    // On failure the marker is cached, so later readers skip parsing instead of
                    // refetching.
                    _XMLInfoWebApi = "WEBAPI_ALREADYCHECKED";
                }
            }

            return _XMLInfoWebApi;
        }

        /// <summary>
        /// Gets the information web API.
        /// </summary>
        /// <param name="urlInfoWebApi">The URL information web API.</param>
        /// <param name="checkAlwaysToServer">if set to <c>true</c> [check always to server].</param>
        /// <returns></returns>
        public static string GetInfoWebApi(string urlInfoWebApi, bool checkAlwaysToServer = false)
        {
            // By default the server is contacted only while the cache is empty. Passing true
            // always refetches and replaces the cache.
            if (!checkAlwaysToServer)
            {
                if (string.IsNullOrEmpty(_XMLInfoWebApi))
                {
                    _doCallGetInfoWebAPI(urlInfoWebApi);
                }
            }
            else
            {
                _doCallGetInfoWebAPI(urlInfoWebApi);
            }
            return _XMLInfoWebApi;
        }

        /// <summary>
        /// Does the call get information web API.
        /// </summary>
        /// <param name="urlInfoWebApi">The URL information web API.</param>
        private static void _doCallGetInfoWebAPI(string urlInfoWebApi)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    var response = httpClient.GetAsync(urlInfoWebApi).Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        logger.Error($"{(int)response.StatusCode} ({response.ReasonPhrase})");
                        // A non-success status caches the marker, so every cached reader returns
                        // its default until a forced refresh.
                        _XMLInfoWebApi = "WEBAPI_ALREADYCHECKED";
                        return;
                    }
                    // Whatever the body is, it is cached even when empty, and an empty cache is
                    // fetched again on the next call.
                    _XMLInfoWebApi = response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                _XMLInfoWebApi = "WEBAPI_ALREADYCHECKED";
            }
        }

        /// <summary>
        /// Determines whether the specified URL exists.
        /// </summary>
        /// <param name="urlToCheck">The URL to check.</param>
        /// <returns>
        ///   <c>true</c> if the specified URL exists; otherwise, <c>false</c>.
        /// </returns>
        public static bool ExistOnLineResource(string urlToCheck)
        {

            var result = false;
            HttpWebResponse wresp = null;

            try
            {
                logger.DebugFormat("Checking: {0}", urlToCheck);

                var wreq = (HttpWebRequest)WebRequest.Create(urlToCheck);
                // HEAD asks only for the status line and headers, without downloading the
                // resource.
                wreq.Method = "HEAD";
                wresp = (HttpWebResponse)wreq.GetResponse();
                // Only 200 counts as existing. Other success codes such as 204 return false.
                result = wresp.StatusCode == HttpStatusCode.OK;

                logger.Debug("Response Code: " + wresp.StatusCode);
            }
            catch (Exception ex)
            {
                // GetResponse throws on error statuses; the response it carries is taken here, so
                // a missing resource is logged as a warning and the response is closed below.
                wresp = (ex as WebException)?.Response as HttpWebResponse;
                if (wresp != null && wresp.StatusCode == HttpStatusCode.NotFound)
                {
                    logger.Warn(ex);
                }
                else
                {
                    logger.Error(ex);
                }
            }
            finally
            {
                // The response is closed to release the connection back to the pool.
                wresp?.Close();
            }
            return result;
        }
    }
}
