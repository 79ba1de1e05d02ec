using System.Windows;
using System.Windows.Input;
using GalleRex.Code;
using GalleRex.Resources.Utils;

namespace GalleRex.UI._2KRSA
{
    /// <summary>
    /// Support Agent start window: asks for the GDPR once, then opens KEIAdv.
    /// </summary>
    public partial class KEIMain : Window
    {
        public KEIMain()
        {
            InitializeComponent();
            _SetTextWithLocalization();
            UiServices.MainWindow = this;
            this.Icon = App.ICON_WINDOW; // Application Logo
        }

        private void _SetTextWithLocalization()
        {
            this.Title              = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_Title.ToString());
            TextBlockTitle.Text     = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_Title.ToString());
            LbIntroButton1.Text     = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_IntroButton1.ToString());
            CheckBoxOffCat.Content  = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_CheckBoxOffCat.ToString());
            CheckBoxOffCat.ToolTip  = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_CheckBoxOffCatToolTip.ToString());
            BtnSupport.Content      = LocalizationManager.GetResourceText(EnKeyLocalization.WindowKEIMain_BtnSupport.ToString());
        }

        private void BtnSupport_Click(object sender, RoutedEventArgs e)
        {
            App.log.Debug("User Clicked on SUPPORT");
            // The GDPR dialog is shown until the user accepts it once in this session.
            if (!GDPR.GDPR_Read)
            {
                GDPR.GDPR_Read = new GDPR { Owner = this }.ShowDialog() == true;
                if (!GDPR.GDPR_Read) return;
            }
            // KEIAdv is shown before this window closes, so the application keeps a window open.
            new KEIAdv(CheckBoxOffCat.IsChecked == true).Show();
            this.Close();
        }

        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            App.log.Debug("User closing Window");
            this.Close();
        }
    }
}
