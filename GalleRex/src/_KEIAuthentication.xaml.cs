/*
 * Collects an office name and a user name. On send it stores them trimmed in the static ClientInfo
 * together with the machine id and closes with DialogResult true; the close button closes with
 * false. The fields are prefilled from ClientInfo on load. Key handlers keep the send button
 * enabled only while InsertedCorrectData holds, and Enter in either box submits under the same
 * check.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalleRex.Code;
using log4net;

namespace GalleRex
{
    public partial class LogOn
    {
        public LogOn()
        {
            InitializeComponent();
            _SetTextWithLocalization();
            TxtOfficeName.PreviewKeyUp += TxtOfficeName_PreviewKeyUp;
            TxtUserName.PreviewKeyUp += TxtUserName_PreviewKeyUp;
        }

        /// <summary>
        /// Disable visible Send if Not valid provided in User name
        /// </summary>
        private void TxtUserName_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Runs on key release, after the keystroke has changed the text, so the check sees the
            // current content.
            BtnSend.IsEnabled = InsertedCorrectData();
        }

        /// <summary>
        /// Requires at least one non-space character of user name and two of office name after
        /// trimming; for example, an office of " A " trims to "A" and keeps the button disabled.
        /// </summary>
        private bool InsertedCorrectData()
        {
            return (TxtUserName.Text.Trim().Length >= 1 && TxtOfficeName.Text.Trim().Length >= 2);
        }

        /// <summary>
        /// Disable visible Send if Not valid provided in Office name
        /// </summary>
        private void TxtOfficeName_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            BtnSend.IsEnabled = InsertedCorrectData();
        }

        private void _SetTextWithLocalization()
        {
            // The title bar and the heading use the same localized key.
            this.Title = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(
                EnKeyLocalization.WindowAuth_Title.ToString());
            TextBlockAuthentication.Text = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(
                EnKeyLocalization.WindowAuth_Title.ToString());
            LbOffice.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowAuth_Office.ToString());
            LbUserName.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowAuth_UserName.ToString());
            BtnSend.Content = GalleRex.Resources.Utils.LocalizationManager.GetResourceText(EnKeyLocalization.WindowAuth_OK.ToString());
        }

        private void btn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void btn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void BtnSend_OnClick(object sender, RoutedEventArgs e)
        {
            // Stored trimmed, matching the lengths checked in InsertedCorrectData.
            ClientInfo.CurrentGalrolixOffice = TxtOfficeName.Text.Trim();
            ClientInfo.CurrentGalrolixUserName = TxtUserName.Text.Trim();
            ClientInfo.CurrentMachineId = ClientMachineInfo.GetMachineId();
            ClientInfo.CurrentInfoGalrolix = null;
            DialogResult = true;
            Close();
        }   

        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void LogOn_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Cleared as soon as the window loads, even if the user later closes without sending.
            ClientInfo.CurrentCredentialFromXML = false;
            TxtUserName.Text = ClientInfo.CurrentGalrolixUserName;
            TxtOfficeName.Text = ClientInfo.CurrentGalrolixOffice;
            // Evaluated here because prefilled text raises no key events.
            BtnSend.IsEnabled = InsertedCorrectData();
            TxtOfficeName.Focus();
        }


        private void TxtOfficeName_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter submits through the same handler as the button; passing null for sender and
            // args works because BtnSend_OnClick does not use them.
            if (e.Key == Key.Return)
                if (InsertedCorrectData())
                    BtnSend_OnClick(null, null);
        }

        private void TxtUserName_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                if (InsertedCorrectData())
                    BtnSend_OnClick(null, null);
        }
    }
}
