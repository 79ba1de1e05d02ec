/*
 * Checks whether a supported browser is present. The caller fills CurrentChromeVersion and
 * CurrentEdgeVersion, and IsRespected parses each one and compares it with a fixed minimum; the
 * check passes if either browser meets its own minimum. It also fills DiscardMessage with one line
 * per browser, which the base class joins for display.
 */
using GalleRex.Properties;
using GalleRex.Resources.Utils;
using System;

namespace GalleRex.Code.GalrolixRequisite
{
    /// <summary>
    /// Requisite check for the browser
    /// </summary>
    public class GalrolixRequisiteInfoBrowser : GalrolixRequisiteBase
    {
        /// <summary>
        /// Versions compare part by part (major, minor, build, revision). So 139.0.7258.140 passes
        /// and 139.0.7258.138 fails. A three-part string such as "139.0.7258" has an undefined
        /// revision and sorts below this value.
        /// </summary>
        private static readonly Version MinAllowedChrome = new Version("139.0.7258.139");
        private static readonly Version MinAllowedEdge = new Version("139.0.3405.111");
        public GalrolixRequisiteInfoBrowser()
        {
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_BROWSERCHROME.ToString()));
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_BROWSEREDGE.ToString()));
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelBrowser.ToString()); }
        }

        public string CurrentChromeVersion { get; set; }

        public string CurrentEdgeVersion { get; set; }




        /// <summary>
        /// A null, empty or unparsable version leaves that browser's flag false without throwing,
        /// because TryParse returns false.
        /// </summary>
        public override bool IsRespected()
        {
            bool chromeRespected = false;
            bool edgeRespected = false;
            if (Version.TryParse(CurrentChromeVersion, out var chromeVersion))
            {
                chromeRespected = chromeVersion >= MinAllowedChrome;
            }
            if (Version.TryParse(CurrentEdgeVersion, out var edgeVersion))
            {
                edgeRespected = edgeVersion >= MinAllowedEdge;
            }

            // Runs whatever the result, so the message lists both browsers even when the check
            // passes.
            SetErrorMessage();
            return chromeRespected || edgeRespected;
        }

        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = new System.Collections.Generic.List<string>();

                if (!string.IsNullOrEmpty(CurrentChromeVersion))
                {
                    DiscardMessage.Add($"Chrome {CurrentChromeVersion}");
                }
                else
                {
                    DiscardMessage.Add("Not found");
                }

                if (!string.IsNullOrEmpty(CurrentEdgeVersion))
                {
                    DiscardMessage.Add($"Microsoft Edge {CurrentEdgeVersion}");
                }
                else
                {
                    DiscardMessage.Add("Not found");
                }
            }
        }
    }
}
