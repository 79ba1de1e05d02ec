using System;
using System.Collections.Generic;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex.Code
{
    /// <summary>
    /// Free space of one volume. Size and FreeSpace are in MB, the thresholds in GB: PRE_FREEDISKSPACE
    /// for the desktop check, PRE_KLEOSBROWSER_FREEDISKSPACEMIN/RECOMM for the browser edition.
    /// Once ThresholdSuggestionValue is set the item is a suggestion: the free percentage counts
    /// too, and the message is the advice followed by Volume (there, the volumes low on space).
    /// </summary>
    public class GalrolixRequisiteInfoVolumeHDD : GalrolixRequisiteBase
    {
        private ulong _thresholdMinimumGB;
        private ulong _thresholdRecommendedGB;
        private ulong _thresholdSuggestionValue;
        private bool _isSuggestion;

        /// <summary>
        /// A missing or non-numeric resource is logged and leaves the thresholds read so far at 0.
        /// </summary>
        public GalrolixRequisiteInfoVolumeHDD(bool galrolixBrowser = false)
        {
            try
            {
                if (galrolixBrowser)
                {
                    InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSBROWSERFREEDISKSPACE.ToString()) + " GB");
                    _thresholdMinimumGB = ulong.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSBROWSER_FREEDISKSPACEMIN.ToString()));
                    _thresholdRecommendedGB = ulong.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_KLEOSBROWSER_FREEDISKSPACERECOMM.ToString()));
                }
                else
                {
                    _thresholdMinimumGB = ulong.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_FREEDISKSPACE.ToString()));
                    _thresholdRecommendedGB = _thresholdMinimumGB;
                    InformationThreshold.Add(_thresholdRecommendedGB + " GB");
                }
                // Default for the report's percentage column; the suggestion sets it again.
                _thresholdSuggestionValue = ulong.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.SUGG_FREEDISKSPACEPERC.ToString()));
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelFreeDiskSpace.ToString()); }
        }

        /// <summary>
        /// Drive letter without colon; for the suggestion, the comma list of volumes low on space.
        /// </summary>
        public string Volume { get; set; }

        public ulong Size { get; set; }

        public ulong FreeSpace { get; set; }

        public ulong FreeSpacePerc { get; set; }

        /// <summary>
        /// "GOOD" or "BAD": free percentage against SUGG_FREEDISKSPACEPERC.
        /// </summary>
        public string FreeSpaceColor { get; set; }

        /// <summary>
        /// What the volume is used for, shown in the report.
        /// </summary>
        public string UsedBy { get; set; }

        /// <summary>
        /// Minimum free percentage. Setting it makes the item a suggestion.
        /// </summary>
        public ulong ThresholdSuggestionValue
        {
            get { return _thresholdSuggestionValue; }
            set
            {
                _thresholdSuggestionValue = value;
                _isSuggestion = true;
            }
        }

        /// <summary>
        /// Recommended free space, and for a suggestion the free percentage as well.
        /// </summary>
        public override bool IsRespected()
        {
            bool result = FreeSpace >= _thresholdRecommendedGB * 1024
                && (!_isSuggestion || IsRespectedSuggestion());
            SetErrorMessage();
            return result;
        }

        /// <summary>
        /// Minimum free space, the red/green state of the prerequisite.
        /// </summary>
        public bool IsRespectedMinimum()
        {
            bool result = FreeSpace >= _thresholdMinimumGB * 1024;
            SetErrorMessage();
            return result;
        }

        /// <summary>
        /// Free percentage of this volume against ThresholdSuggestionValue.
        /// </summary>
        public bool IsRespectedSuggestion()
        {
            return FreeSpacePerc >= _thresholdSuggestionValue;
        }

        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string>();
                if (_isSuggestion)
                {
                    string message = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSuggestions_ErrorMessageFREEDISKSPACEPERC.ToString());
                    DiscardMessage.Add(string.IsNullOrEmpty(Volume) ? message : message + " (" + Volume + ")");
                }
                else
                {
                    DiscardMessage.Add(Volume + ": " + (FreeSpace / 1024) + " GB");
                }
            }
        }
    }
}
