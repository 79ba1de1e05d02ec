/*
 * Shows a WPF alert whose text block carries the description given to the constructor. The close
 * button closes the window, and a clicked hyperlink's address is handed to the operating system to
 * open.
 */
namespace GalleRex
{
    using GalrolixExperienceCommon.Code;
    using System;
    using System.Diagnostics;
    using System.Windows;

    /// <summary>
    /// Interaction logic for AlertRequirementsWinSat.xaml
    /// </summary>
    public partial class AlertRequirementsWinSat : Window
    {
        public AlertRequirementsWinSat(string errorExitDescription)
        {
            InitializeComponent();
            // The text goes straight into the text block; the ErrorDescription property is not
            // filled from this argument.
            TbErrorDescription.Text = errorExitDescription;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {

            Close();
        }

        public string ErrorDescription { get; set; }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled keeps the hyperlink from also navigating on its own.
            e.Handled = true;
        }
    }
}
