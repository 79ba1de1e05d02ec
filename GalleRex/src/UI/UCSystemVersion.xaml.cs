/*
 * Shows the client and server version labels once the control has loaded, taking their text from
 * App. The server label is drawn light slate gray, or red when its text contains "unavailable" in
 * any letter case.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalleRex.UI
{
    public partial class UCSystemVersion : UserControl
    {
        private const string _labelServerDown = "unavailable";

        public UCSystemVersion()
        {
            InitializeComponent();

            // prevents this section from executing in the Visual Studio designer
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Loaded += UCSystemVersion_Loaded;
            }
        }

        public void UCSystemVersion_Loaded(object sender, RoutedEventArgs e)
        {
            // Assigning these properties writes the labels, and the setters, not this method,
            // decide the colour.
            _Client = App.UIVersionLabel();
            _Server = App.UIWebAPIVersionLabel();
        }

        private string _Client
        {
            set { LbEtClientVersion.Content = value; }
        }

        private string _Server
        {
            set { LbEtServerVersion.Content = value;
                LbEtServerVersion.Foreground = Brushes.LightSlateGray;

                // The text is lower-cased before the check, so "Server Unavailable" also turns
                // red.
                if (LbEtServerVersion.Content.ToString().ToLower().Contains(_labelServerDown))
                {
                    _SetViewUnavailableWebApi();
                }
            }

        }

        private void _SetViewUnavailableWebApi()
        {          
           LbEtServerVersion.Foreground = Brushes.Red;      
        }
    }
}
