/*
 * Builds a three-column table of prerequisites: name, expected threshold and a status message
 * coloured by severity. The constructor argument chooses between the browser list and the general
 * list. Long lists are drawn more compactly. The owner window is hidden while this window is open
 * and restored whenever it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalrolixExperienceCommon.Code;
using GalleRex.Code;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;

namespace GalleRex
{
    /// <summary>
    /// Interaction logic for Prerequisites.xaml
    /// </summary>
    public partial class Prerequisites : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Prerequisites"/> class.
        /// </summary>
        public Prerequisites(): this(false)
        { }
        /// <summary>
        /// True selects AllGalrolixBrowserPreRequisites, and false selects
        /// AllGalrolixPreRequisites; the parameterless constructor passes false.
        /// </summary>
        public Prerequisites(bool galrolixBrowser)
        {
            InitializeComponent();

            var allRequisites = galrolixBrowser ? GalrolixPrerequisitesManager.AllGalrolixBrowserPreRequisites : GalrolixPrerequisitesManager.AllGalrolixPreRequisites;

            var i = 1;

            // This test and the one below switch at the same count: 8 items give 50-pixel rows and
            // normal headers, while 9 give 40-pixel rows with 14-point, top-aligned headers.
            double rowMinHeight = allRequisites.Count < 9 ? 50 : 40;

            if (allRequisites.Count > 8)
            {
                TbHeaderRecommendedRequi.FontSize = 14;
                TbHeaderYourComputerSettings.FontSize = 14;
                TbHeaderRecommendedRequi.VerticalAlignment = VerticalAlignment.Top;
                TbHeaderYourComputerSettings.VerticalAlignment = VerticalAlignment.Top;
            }

            foreach (var preRequisite in allRequisites)
            {
                // Two flags are tracked: displayStateOk decides red, and respect decides orange.
                bool respect = preRequisite.IsRespected();

                bool displayStateOk = respect;
                // For RAM, IsRespected is the hard check and IsRespectedRecomm is the recommended
                // check.
                if (preRequisite is GalrolixRequisiteInfoRAMStatus ramStatus)
                {
                    displayStateOk = ramStatus.IsRespected();
                    respect = ramStatus.IsRespectedRecomm();
                } 
                else if (preRequisite is GalrolixRequisiteInfoVolumeHDD volumeHdd)
                {
                    // For disk, respect keeps IsRespected while the red test uses
                    // IsRespectedMinimum, so meeting the minimum alone shows orange.
                    displayStateOk = volumeHdd.IsRespectedMinimum();
                }

                RowDefinition rd = new RowDefinition();
                rd.MinHeight = rowMinHeight;
                GrdBodyPrerequisites.RowDefinitions.Add(rd);

                TextBlock tbPrerequisiteName = new TextBlock()
                {
                    Text = preRequisite.Name,
                    FontSize = 16,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center
                };
                // Rows start at 1, the same number as the counter's first value.
                Grid.SetRow(tbPrerequisiteName, i);
                Grid.SetColumn(tbPrerequisiteName, 0);
                GrdBodyPrerequisites.Children.Add(tbPrerequisiteName);

                TextBlock tbRequisValue = new TextBlock()
                {
                    Text = preRequisite.InformationThresholdToDisplay,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextAlignment = TextAlignment.Center,
                    FontSize = 12
                };
                Grid.SetRow(tbRequisValue, i);
                Grid.SetColumn(tbRequisValue, 1);
                GrdBodyPrerequisites.Children.Add(tbRequisValue);

                TextBlock tbRequisOk = new TextBlock()
                {
                    Text = preRequisite.DiscardMessageToDisplay,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextAlignment = TextAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    FontSize = 12,
                    FontWeight = FontWeights.Bold,
                    Margin = new Thickness(2, 0, 0, 0)
                };

                // Red takes precedence: for example, a RAM check failing both IsRespected and
                // IsRespectedRecomm is red, and passing only IsRespected is orange.
                if (!displayStateOk)
                {
                    tbRequisOk.Foreground = new SolidColorBrush(Colors.Red);
                }
                else if (!respect)
                {
                    tbRequisOk.Foreground = new SolidColorBrush(Colors.Orange);
                }
                else
                {
                    // The all-met colour is parsed from a hex string, unlike the named Red and
                    // Orange colours.
                    tbRequisOk.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#019782");
                }

                Grid.SetRow(tbRequisOk, i);
                Grid.SetColumn(tbRequisOk, 2);
                GrdBodyPrerequisites.Children.Add(tbRequisOk);

                i++;
            }

            _SetTextWithLocalization();

            Loaded += Prerequisites_Loaded;
            Closing += Prerequisites_Closing;

            Icon = App.ICON_WINDOW;
        }

        /// <summary>
        /// Handles the Loaded event of the Prerequisites control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        void Prerequisites_Loaded(object sender, RoutedEventArgs e)
        {
            // Hidden here; the Closing handler makes the owner visible again.
            Owner.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Makes the owner visible again however the window is closed: the close button, Alt+F4 or
        /// the system menu.
        /// </summary>
        void Prerequisites_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Owner.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Sets the text with localization.
        /// </summary>
        private void _SetTextWithLocalization()
        {
            this.Title = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_PREREQUISITES.ToString());
            TextBlockTitle.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_PREREQUISITES.ToString());
            TbHeaderRecommendedRequi.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelRecommendedRequi.ToString());
            TbHeaderYourComputerSettings.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPrerequisites_LabelYourComputerSettings.ToString());
        }

        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
