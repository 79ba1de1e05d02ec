/*
 * Checks whether the machine's network connection is wired, and through SetErrorMessage records a
 * discard message naming the problem. Both methods read InfoConnectionNetWork without a null
 * check, so it must be set before IsRespected is called.
 */
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;
using System.Collections.Generic;

namespace GalleRex.Code
{
    public class InfoConnectionNetWorkSuggest : GalrolixRequisiteBase
    {
        public InfoConnectionNetWorkSuggest()
        {
            InformationThreshold.Add("Wired");
        }

        public override string Name => "Internet Connection";

        public InfoConnectionNetWork InfoConnectionNetWork { get; set; }

        /// <summary>
        /// A null connection type counts as respected; otherwise only the exact string "Ethernet"
        /// passes.
        /// </summary>
        public override bool IsRespected()
        {
            var ret = false;
            if (InfoConnectionNetWork.ConnectionNetWorkType !=null)
                ret = InfoConnectionNetWork.ConnectionNetWorkType.Equals("Ethernet");
            else
                ret = true;

            SetErrorMessage();
            return ret;

        }

        public override void SetErrorMessage()
        {
            // Runs once per instance: the message list is created only while null, and later calls
            // leave it unchanged.
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string>();

                var auxMessage = string.Empty;

                if (InfoConnectionNetWork.ConnectionNetWorkType == null || 
                    (InfoConnectionNetWork.ConnectionNetWorkType != null && !InfoConnectionNetWork.ConnectionNetWorkType.Equals("Ethernet") && !InfoConnectionNetWork.ConnectionNetWorkType.Equals("Wireless80211")))
                    auxMessage = "No Connection Internet";


                if (InfoConnectionNetWork.ConnectionNetWorkType != null && InfoConnectionNetWork.ConnectionNetWorkType.Equals("Wireless80211"))
                    auxMessage = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSuggestions_ErrorMessageConsiderWired.ToString());

                // For Ethernet neither branch matches, so an empty string is still added; a null
                // type gets the no-connection text even though IsRespected returned true.
                DiscardMessage.Add(auxMessage);
            }
        }



    }
}
