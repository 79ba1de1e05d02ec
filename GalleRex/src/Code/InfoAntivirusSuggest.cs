/*
 * Checks that the machine does not run several antivirus products at once. IsRespected counts the
 * entries of ListAntivirus and fills the discard message through SetErrorMessage, which builds
 * DiscardMessage only on its first call.
 */
using ClientMachineInfo;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;
using System.Collections.Generic;
using System.Linq;

namespace GalleRex.Code
{
    public class InfoAntivirusSuggest : GalrolixRequisiteBase
    {
        #region properties
        public override string Name => "Antivirus";

        public List<InfoAntivirus> ListAntivirus { get; set; }

        /// <summary>
        /// A missing list counts as zero products, so the checks below never dereference null.
        /// </summary>
        private int AntivirusNumber
        {
            get
            {
                if (ListAntivirus == null)
                    return 0;

                return ListAntivirus.Count;
            }
        }

        private string AntivirusNames
        {
            get
            {
                if (ListAntivirus == null)
                    return "no antivirus";
                else
                    return string.Join(", ", ListAntivirus.Select(a => a.DisplayName + " - " + a.State.ToString()).ToArray());
            }
        }

        #endregion

        public InfoAntivirusSuggest()
        {
            InformationThreshold.Add("One only antivirus");
        }
        /// <summary>
        /// Fails only when there is more than one entry and more than one of them is Active or
        /// Nothing: Active, Nothing and a third state give a count of 2 and a result of false,
        /// while Active with two other states passes.
        /// </summary>
        public override bool IsRespected()
        {
            var moreThanOneAntivirus = AntivirusNumber > 1;
            var moreThanOneActive = ListAntivirus != null && ListAntivirus.Count(a => a.State.Equals(AntivirusState.Active) || a.State.Equals(AntivirusState.Nothing)) > 1;

            var ret = !(moreThanOneAntivirus && moreThanOneActive);

            SetErrorMessage();

            return ret;
        }

        public override void SetErrorMessage()
        {
            // Later calls keep the first message because the list is built only while null. The
            // text depends on the entry count alone, so two products with only one active still
            // get it.
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string>();
                if (AntivirusNumber > 1)
                {
                    DiscardMessage.Add(LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixSuggestions_ErrorMessageAntivirus.ToString()));
                }
            }
        }
    }
}
