/*
 * Checks Word and Outlook against version thresholds read from resources. Both constructors call
 * Init, which parses the minimum and recommended versions and queries ClientMachineInfo for each
 * application, so the machine data is loaded at construction. IsRespected tests both applications
 * against the recommended versions, then builds DiscardMessage from the two results and each
 * application's OfficeType. The minimum checks are not called by IsRespected.
 */
using System.Collections.Generic;
using GalleRex.Properties;
using GalleRex.Resources.Utils;

namespace GalleRex.Code.GalrolixRequisite
{
    public class GalrolixRequisiteInfoOfficeSuggest : GalrolixRequisiteBase
    {
        /// <summary>
        /// Shows one localized recommendation as the threshold text. The other constructor instead
        /// adds the caller's product names in order.
        /// </summary>
        public GalrolixRequisiteInfoOfficeSuggest()
        {
            InformationThreshold.Add(LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_RecommOfficePrograms.ToString()));
            Init();
        }

        public GalrolixRequisiteInfoOfficeSuggest(List<string> supportedProducts)
        {
            foreach (var product in supportedProducts)
            {

                InformationThreshold.Add(product);
            }
            Init();
        }

        private void Init()
        {
            // Version.Parse throws when a resource entry is missing or is not a dotted version, so
            // construction fails in that case.
            InformationThresholdWordMin =
                System.Version.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.MIN_WORDVERSION.ToString()));
            InformationThresholdWordRec =
                System.Version.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.RECOMM_WORDVERSION.ToString()));
            InformationThresholdOutlookMin =
                System.Version.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.MIN_OUTLOOKVERSION.ToString()));
            InformationThresholdOutlookRec =
                System.Version.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.RECOMM_OUTLOOKVERSION.ToString()));

            InfoMsWord = ClientMachineInfo.GetCurrentOfficeInfo(ClientMachineInfo.OfficeApplication.Word.ToString());
            InfoMsOutLook = ClientMachineInfo.GetCurrentOfficeInfo(ClientMachineInfo.OfficeApplication.Outlook.ToString());
        }

        /// <summary>
        /// True only when both Word and Outlook report Installed.
        /// </summary>
        public bool Installed
        {
            get
            {
                return InfoMsOutLook.Installed && InfoMsWord.Installed;
            }
        }

        public override string Name
        {
            get { return LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelOfficePrograms.ToString()); }
        }

        public ClientMachineInfo.InfoMsOffice InfoMsWord { get; set; }

        public ClientMachineInfo.InfoMsOffice InfoMsOutLook { get; set; }

        public System.Version InformationThresholdWordMin { get; set; }

        public System.Version InformationThresholdWordRec { get; set; }

        public System.Version InformationThresholdOutlookMin { get; set; }

        public System.Version InformationThresholdOutlookRec { get; set; }

        /// <summary>
        /// A missing info object or an empty Bitness counts as not compliant. Otherwise
        /// DisplayVersion is parsed and compared with MIN_WORDVERSION, which is read again from
        /// resources rather than from InformationThresholdWordMin. Example: "16.0.1" against "16.0"
        /// is true. A DisplayVersion that is not a version string throws.
        /// </summary>
        public bool IsCurrentWordGalrolixCompliantMin()
        {
            if (InfoMsWord == null || string.IsNullOrEmpty(InfoMsWord.Bitness))
            {
                return false;
            }

            System.Version minimumRequirementWoWord = System.Version.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.MIN_WORDVERSION.ToString()));

            return (System.Version.Parse(InfoMsWord.DisplayVersion).CompareTo(minimumRequirementWoWord) >= 0);
        }

        /// <summary>
        /// Same steps as the Word minimum check, using Outlook's data and MIN_OUTLOOKVERSION.
        /// </summary>
        public bool IsCurrentOutLookGalrolixCompliantMin()
        {
            if (InfoMsOutLook == null || string.IsNullOrEmpty(InfoMsOutLook.Bitness))
            {
                return false;
            }

            System.Version minimumRequirementWoOutLook = System.Version.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.MIN_OUTLOOKVERSION.ToString()));

            return (System.Version.Parse(InfoMsOutLook.DisplayVersion).CompareTo(minimumRequirementWoOutLook) >= 0);
        }

        /// <summary>
        /// Same steps as the minimum check, but against RECOMM_WORDVERSION.
        /// </summary>
        public bool IsCurrentWordGalrolixCompliant()
        {
            if (InfoMsWord == null || string.IsNullOrEmpty(InfoMsWord.Bitness))
            {
                return false;
            }

            System.Version recommendedRequirementWo = System.Version.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.RECOMM_WORDVERSION.ToString()));

            return (System.Version.Parse(InfoMsWord.DisplayVersion).CompareTo(recommendedRequirementWo) >= 0);
        }

        /// <summary>
        /// Outlook counterpart of the recommended Word check, against RECOMM_OUTLOOKVERSION.
        /// </summary>
        public bool IsCurrentOutLookGalrolixCompliant()
        {
            if (InfoMsOutLook == null || string.IsNullOrEmpty(InfoMsOutLook.Bitness))
            {
                return false;
            }

            System.Version recommendedRequirementWoOutLook = System.Version.Parse(Properties.Resources.ResourceManager.GetString(EnKeyResource.RECOMM_OUTLOOKVERSION.ToString()));

            return (System.Version.Parse(InfoMsOutLook.DisplayVersion).CompareTo(recommendedRequirementWoOutLook) >= 0);
        }

        /// <summary>
        /// Check that the product respect the minimum requirements
        /// </summary>
        public override bool IsRespected()
        {
            // Both checks run before the message is built. They are passed in the order Word then
            // Outlook, which matches indexes 0 and 1 in the overload below.
            bool checkWord = IsCurrentWordGalrolixCompliant();
            bool checkOutlook = IsCurrentOutLookGalrolixCompliant();

            bool result = (checkWord && checkOutlook);
            SetErrorMessage(checkWord, checkOutlook);

            return result;
        }
        /// <summary>
        /// Does nothing. The message is built by the overload that takes the check results.
        /// </summary>
        public override void SetErrorMessage()
        {

        }


        /// <summary>
        /// Builds DiscardMessage only on the first call. If Word and Outlook differ in OfficeType,
        /// a line is added for each application whose flag is false; for example, flags (true,
        /// false) add only "Outlook " followed by its OfficeType. If the types match, the single
        /// line "Office &lt;type&gt;" is added whatever the flags are. If InfoMsWord is null, the
        /// list stays empty.
        /// </summary>
        public void SetErrorMessage(params bool[] respectedValue)
        {
            if (DiscardMessage == null)
            {
                DiscardMessage = new List<string>();

                if (InfoMsWord != null && !InfoMsWord.OfficeType.Equals(InfoMsOutLook.OfficeType))
                {
                    if (respectedValue != null)
                    {
                        if (respectedValue.Length > 0)
                        {
                            if (!respectedValue[0])
                            {
                                DiscardMessage.Add($"Word {(!respectedValue[0] ? InfoMsWord.OfficeType : " is correct ")}");
                            }
                            if (respectedValue.Length > 1)
                            {
                                if (!respectedValue[1])
                                {
                                    DiscardMessage.Add($"Outlook {(!respectedValue[1] ? InfoMsOutLook.OfficeType : " is correct ")}");
                                }
                            }
                        }
                    }
                }
                else if (InfoMsWord != null && InfoMsWord.OfficeType.Equals(InfoMsOutLook.OfficeType))
                {
                    DiscardMessage.Add($"Office {InfoMsWord.OfficeType}");
                }
            }
        }
    }
}
