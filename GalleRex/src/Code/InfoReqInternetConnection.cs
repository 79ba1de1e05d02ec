/*
 * A report row for a missing internet connection: the threshold column shows the localized
 * "connected" text, the found column shows the "not connected" text, and the check fails every
 * time it is evaluated.
 */
using System.Collections.Generic;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex.Code
{
    /// <summary>
    /// Listed among the prerequisites only when the machine is offline, so it never passes.
    /// </summary>
    public class InfoReqInternetConnection : GalrolixRequisiteBase
    {
        public InfoReqInternetConnection()
        {
            InformationThreshold.Add(LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_Connected.ToString()));
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_NoInternet.ToString()); }
        }

        public override bool IsRespected()
        {
            SetErrorMessage();
            // No state is read; the outcome is fixed once the item has been added.
            return false;
        }

        public override void SetErrorMessage()
        {
            if (DiscardMessage == null)
            {
                // Filled on the first call to IsRespected or SetErrorMessage; a DiscardMessage
                // that is already set is left unchanged.
                DiscardMessage = new List<string> { LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_NotConnected.ToString()) };
            }
        }
    }
}
