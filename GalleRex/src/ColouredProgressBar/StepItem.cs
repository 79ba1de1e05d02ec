using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace ColouredProgressBar
{
    /// <summary>
    /// Plain data for one step; nothing is validated, so negative lengths, duplicate indexes, a
    /// null label or a null brush are kept as given.
    /// </summary>
    public class StepItem
    {
        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>The length.</value>
        public int Length { get; set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the color brush.
        /// </summary>
        /// <value>The brush.</value>
        public Brush Brush { get; set; }
    }
}
