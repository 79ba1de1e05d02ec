using System.Collections.Generic;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex.Code
{
    /// <summary>
    /// Age of the last Windows Update: fails when it is obsolete (older than NDAYSUPDATES days).
    /// The constructor runs the Windows Update query.
    /// </summary>
    public class WinUpdateItemSuggest : GalrolixRequisiteBase
    {
        private readonly ClientMachineInfo.WinUpdateItem _lastWinUpdateItem;

        public WinUpdateItemSuggest()
        {
            InformationThreshold.Add(Properties.Resources.ResourceManager.GetString(EnKeyResource.NDAYSUPDATES.ToString()) + " days");
            _lastWinUpdateItem = ClientMachineInfo.GetInfoLastUpdateWindowsUpdate();
        }

        public override string Name => "Windows Update";

        public override bool IsRespected()
        {
            bool result = !_lastWinUpdateItem.Obsolete;
            SetErrorMessage();
            return result;
        }

        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string> { LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSuggestions_ErrorMessageKeepUpdatedYourSystem.ToString()) };
            }
        }
    }
}
