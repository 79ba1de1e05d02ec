/*
 * Builds a window that lists the entries returned by
 * GalrolixVersionsManager.GetListGalrolixVersions. The list is built once, in the constructor:
 * each entry becomes one numbered, wrapping TextBlock in its own row of GrdBody. The owner window
 * is hidden while this window is open and shown again when it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalleRex.Code;
using GalleRex.Resources.Utils;

namespace GalleRex
{
    /// <summary>
    /// Logica di interazione per Versions.xaml
    /// </summary>
    public partial class Versions
    {
        public Versions()
        {
            InitializeComponent();
            // Starts at 1 because row 0 is declared in XAML. The counter is both the displayed
            // number and the grid row.
            int rowCounter = 1;
            foreach (GalrolixVersions kv in GalrolixVersionsManager.GetListGalrolixVersions())
            {
                // Each entry adds its own RowDefinition, so the row index set below exists. An
                // empty list leaves only the row declared in XAML.
                RowDefinition rd = new RowDefinition();
                GrdBody.RowDefinitions.Add(rd);
                rd.MinHeight = 50;


                // Example: the second entry reads "2 - " followed by the product name, country and
                // version, separated by single spaces.
                TextBlock tbArgument = new TextBlock
                {
                    Text =
                        rowCounter + " - " + kv.ProductName + " " + kv.Country + " " + kv.Version,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    FontSize = 18,
                    MaxWidth = 800,
                    TextWrapping = TextWrapping.Wrap
                };

                Grid.SetRow(tbArgument, rowCounter);
                Grid.SetColumn(tbArgument, 1);
                GrdBody.Children.Add(tbArgument);
                rowCounter++;
            }
            _SetTextWithLocalization();
            Loaded += Versions_Loaded;
            Closing += Versions_Closing;
            Icon = App.ICON_WINDOW;
        }
       void Versions_Loaded(object sender, RoutedEventArgs e)
        {
           // Owner must be set before Show. Versions_Closing restores its visibility.
           Owner.Visibility = Visibility.Collapsed;
        }

        void Versions_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close path, so the owner is shown again however the window is closed.
            Owner.Visibility = Visibility.Visible;
        }

        void _SetTextWithLocalization()
        {
            Title = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixVersions_Title.ToString());
            TextBlockTitleVersions.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixVersions_Title.ToString());

        }

        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Close raises Closing, which runs Versions_Closing and restores the owner.
            Close();
        }
    }
}
