/*
 * Shows a consent dialog whose accept button is enabled once its scroll viewer reaches the bottom.
 * Accepting closes it with DialogResult true, and the close button closes it with false. The
 * constructor fills the localized texts and registers the window in the static Code.UiServices.
 * The Loaded handler copies the title chosen then into the title block.
 */
using System.Windows;
using System.Windows.Input;
using log4net;

namespace GalleRex
{
    public partial class GDPR
    {
        /// <summary>
        /// Static, so the title chosen in _SetTextWithLocalization is shared by every instance and
        /// is only shown once Loaded fires.
        /// </summary>
        public static string _TITLE = string.Empty;
        public static bool GDPR_Read = false;

        public GDPR()
        {
            InitializeComponent();
            BtnAccept.MouseEnter += Eh_MouseEnter;
            BtnAccept.MouseLeave += Eh_MouseLeave;
            _SetTextWithLocalization();
            Code.UiServices.MainWindow = this;
            this.Icon = App.ICON_WINDOW;
        }

        private void _SetTextWithLocalization()
        {
            // Any tool type other than "KPI" gets the main-window title key.
            if (App.TYPE_TOOL != "KPI")
                _TITLE = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_Title.ToString());
            else
                _TITLE = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixChecker_Title.ToString());

            LbIntroButton1_TextWrap.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.GDPR.ToString());
            BtnAccept.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.Accept_GDPR.ToString());

        }

        private void BtnAccept_OnClick(object sender, RoutedEventArgs e)
        {
            App.log.Info("User Accepted the GDPR");
            // The dialog closes under the pointer, so no MouseLeave clears the hand cursor.
            Mouse.OverrideCursor = null;
            this.DialogResult = true;

        }

        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
            App.log.Info("User Closed the GDPR Dialog");
            this.Close();
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void Eh_MouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor is application-wide, so it is reset on leave and again on accept.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Eh_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void GDPR_OnLoaded(object sender, RoutedEventArgs e)
        {
            this.TextBlockTitle.Text = _TITLE;
        }

        private void Scrollbar_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            // Enabling only goes one way: scrolling back up leaves the button on. When the text
            // fits without scrolling, ScrollableHeight and VerticalOffset are both 0, so the first
            // ScrollChanged enables it.
            if (Scrollbar.VerticalOffset == Scrollbar.ScrollableHeight)
            {
                BtnAccept.IsEnabled = true;
            }
        }
    }
}
