/*
 * Decides whether the machine can reach the internet by sending HEAD requests to a ';'-separated
 * list of URLs. Each request is built by ClientMachineInfoSupport.CreateWebRequest, every failure
 * is reduced to a non-OK status, and the check is true as soon as one URL answers 200 OK.
 */
using log4net;
using System;
using System.Linq;
using System.Net;

namespace GalleRex.Code
{

  public class KCTestInternetConnectionManager
  {
    private static readonly ILog logger = LogManager.GetLogger(typeof(KCTestInternetConnectionManager));

    #region Internet Connection

    /// <summary>
    /// Returns default(HttpStatusCode), which is 0, if the response is not an HttpWebResponse.
    /// </summary>
    static private HttpStatusCode _getHeaders(string url)
    {
      var statuscode = default(HttpStatusCode);
      try
      {
        logger.Debug("Contacting: " + url);

        WebRequest request = ClientMachineInfoSupport.CreateWebRequest(url, "HEAD");

        using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
        {
          if (response != null)
          {
            statuscode = response.StatusCode;
            logger.Debug("Contacted! Status code:" + response.StatusCode.ToString());
            response.Close();
          }
        }
      }
      catch (Exception ex)
      {
        // GetResponse raises a WebException for error statuses such as 404, so those and bad URLs
        // all come back as BadRequest and never count as OK.
        statuscode = HttpStatusCode.BadRequest;
        logger.Error(ex);
      }

      return statuscode;
    }

    /// <summary>
    /// Test Internet connection looking for WebSites
    /// </summary>
    /// <param name="testInternetConnectionURL">The Test Internet Connection URLs separated by ';'</param>
    /// <returns>TRUE is a connection is there</returns>
    static public bool IsInternetConnected(string testInternetConnectionURL)
    {
      bool connected = false;

      try
      {
        logger.Info("Checking if this system is connected to Internet");
        // Any stops at the first OK, so for "a;b" where a answers 200, b is never contacted. An
        // empty segment, such as one after a trailing ';', fails inside _getHeaders and counts as
        // not OK; a null argument throws here and leaves the result false.
        connected = testInternetConnectionURL.Split(new char[] { ';' })
          .Select(_getHeaders)
          .Any(hsC => hsC == HttpStatusCode.OK);
      }
      catch (Exception ex)
      {
        logger.Error(ex);
      }

      logger.Info("This system is" + (connected ? "" : " NOT") + " connected to internet");

      return connected;
    }

    #endregion

  }
}
