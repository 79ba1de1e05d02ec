using System.Collections.Generic;

namespace GalleRex.Code.GalrolixRequisite
{
    /// <summary>
    /// Base for one workstation requirement check: a subclass sets the thresholds to show, tests
    /// the machine in IsRespected and fills DiscardMessage with what it found.
    /// </summary>
    public abstract class GalrolixRequisiteBase
    {
        #region members

        /// <summary>
        /// Both threshold lists start empty rather than null, so subclass constructors can call Add
        /// on them directly.
        /// </summary>
        private List<string> _InformationThreshold = new List<string>();
        private List<string> _InformationThresholdSuggestion = new List<string>();

        #endregion

        #region properties

        /// <summary>
        /// List of message composed during the checking, about requisite respecting
        /// </summary>
        public List<string> DiscardMessage { get; set; }

        /// <summary>
        /// Minimum requisite expected (what we expect to have from the requisite)
        /// </summary>
        public List<string> InformationThreshold
        {
            get { return _InformationThreshold; }
            set { _InformationThreshold = value; }
        }

        /// <summary>
        /// Recommended requisite expected (what we expect to have from the requisite)
        /// </summary>
        public List<string> InformationThresholdSuggestion
        {
            get { return _InformationThresholdSuggestion; }
            set { _InformationThresholdSuggestion = value; }
        }
        
        /// <summary>
        /// Composed error message 
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Return the DiscardMessage in a complete error message 
        /// </summary>
        public string DiscardMessageToDisplay
        {
            get
            {
                string result = null;
                // A single message is returned unchanged, with no indentation or joining.
                if (DiscardMessage != null && DiscardMessage.Count == 1)
                {
                    result = DiscardMessage[0];
                }
                else
                {
                    if (DiscardMessage != null && DiscardMessage.Count > 0)
                    {
                        // With several lines, the first gets one leading space unless it already
                        // begins with " - ". Only a copy is edited, so repeated reads give the same
                        // text.
                        var lines = DiscardMessage.ToArray();
                        if (DiscardMessage.Count > 1 && !DiscardMessage[0].StartsWith(" - "))
                        {
                            lines[0] = " " + lines[0];
                        }
                        // An empty or null DiscardMessage gives null, not an empty string.
                        result = string.Join(System.Environment.NewLine, lines);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Return the InformationThreshold in a complete error message 
        /// </summary>
        public string InformationThresholdToDisplay
        {
            get
            {
                string result = null;
                if (InformationThreshold != null && InformationThreshold.Count > 0)
                {
                    result = string.Join(System.Environment.NewLine, InformationThreshold.ToArray());
                }
                return result;
            }
        }

        /// <summary>
        /// Return the InformationThresholdSuggestion in a complete error message 
        /// </summary>
        public string InformationThresholdSuggestionToDisplay
        {
            get
            {
                string result = null;
                if (InformationThresholdSuggestion != null && InformationThresholdSuggestion.Count > 0)
                {
                    // The " - " prefix goes only between items, so the first suggestion has no
                    // dash. For "A" and "B" the result is "A", a newline, then " - B".
                    result = string.Join(System.Environment.NewLine + " - ", InformationThresholdSuggestion.ToArray());
                }
                return result;
            }
        }


        /// <summary>
        /// In case of problems, for displaying the correct steps to be followed
        /// </summary>
        public string LinkToFix { get; set; }

        #endregion

        #region abstract methods

        /// <summary>
        /// Requisite respectes the minimum
        /// </summary>
        public abstract bool IsRespected();

        /// <summary>
        /// Requisite Error message
        /// </summary>
        public abstract void SetErrorMessage();

        /// <summary>
        /// Name to be displayed
        /// </summary>
        public abstract string Name { get; }

        #endregion
    }
}
