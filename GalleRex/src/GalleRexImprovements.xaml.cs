/*
 * Shows every suggestion whose IsRespected returns false as a numbered row. When a row has a
 * reachable LinkToFix, its hyperlink downloads that file into the Downloads folder instead of
 * opening the link. The download is written under a temporary ".Download" name and renamed when it
 * finishes; the installer is then started, and the window closes if the start succeeds. The shared
 * WebClient and target path tie the link handler to the progress and completion handlers. The
 * owner window is hidden while this window is open and shown again when it closes.
 */
using GalrolixExperienceCommon.Code;
using GalleRex.Code;
using GalleRex.Code.GalrolixRequisite;
using GalleRex.Resources.Utils;
using System;
using System.ComponentModel;
using System.Media;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace GalleRex
{
    /// <summary>
    /// Interaction logic for GalleRexImprovements.xaml
    /// </summary>
    public partial class Suggestions : Window
    {
        /// <summary>
        /// One client serves every link; its progress and completion events are wired once in the
        /// constructor.
        /// </summary>
        private WebClient _wc = new WebClient();
        /// <summary>
        /// The finished installer path; the transfer is first written to this path plus
        /// ".Download", so this name only ever holds a fully downloaded file.
        /// </summary>
        private string _FileNamePDFCreator = System.IO.Path.Combine(ClientMachineInfo.GetDownloadsFullPath(), "PDFCreator_setup.exe");

        /// <summary>
        /// Initializes a new instance of the <see cref="Suggestions"/> class.
        /// </summary>
        public Suggestions()
        {
            InitializeComponent();

            _wc.DownloadProgressChanged += wc_DownloadProgressChanged;
            _wc.DownloadFileCompleted += wc_DownloadFileCompleted;

            // The counter is both the grid row and the displayed number, so the first unmet
            // suggestion goes in row 1 and reads "1 - …".
            var i = 1;

            foreach (var preRequisite in GalrolixSuggestionsManager.AllGalrolixSuggestions)
            {
                // Only unmet suggestions get a row, and the counter only advances here, so the
                // numbering has no gaps.
                if (!preRequisite.IsRespected())
                {
                    RowDefinition rd = new RowDefinition();
                    GrdBody.RowDefinitions.Add(rd);
                    rd.MinHeight = 50;

                    TextBlock tbExpectedValue = new TextBlock();

                    _buildTextItemSuggest(tbExpectedValue, preRequisite, i);

                    Grid.SetRow(tbExpectedValue, i);
                    Grid.SetColumn(tbExpectedValue, 1);
                    GrdBody.Children.Add(tbExpectedValue);

                    i++;
                }
            }

            // Handing the spinner controls and this window to UiServices lets shared code such as
            // SetBusyState drive them.
            Spinner.IsActive = false;
            UiServices.SpinnerProgRing = Spinner;
            SpinnerText.Visibility = Visibility.Hidden;
            UiServices.SpinnerProgRingText = SpinnerText;
            SpinnerTextBottom.Visibility = Visibility.Hidden;
            UiServices.SpinnerProgRingTextBottom = SpinnerTextBottom;
            UiServices.MainWindow = this;
            _SetTextWithLocalization();

            // Both handlers dereference Owner, so the caller must set Owner before showing the
            // window.
            Loaded += Suggestions_Loaded;
            Closing += Suggestions_Closing;

            Icon = App.ICON_WINDOW;
        }

        /// <summary>
        /// construit la partie msg "texte" pour les suggestions
        /// </summary>
        /// <param name="tbExpectedValue"></param>
        /// <param name="item"></param>
        /// <param name="index"></param>
        private void _buildTextItemSuggest(TextBlock tbExpectedValue, GalrolixRequisiteBase item, int index)
        {
            // The hyperlink is made only when the link is non-empty and ExistOnLineResource
            // returns true; otherwise the row is plain wrapped text.
            if (!string.IsNullOrEmpty(item.LinkToFix) && KCWebAPIManager.ExistOnLineResource(item.LinkToFix))
            {
                tbExpectedValue.Text = index + " - ";

                var run = new Run(item.DiscardMessageToDisplay);
                run.Cursor = Cursors.Hand;
                var hyperlink = new Hyperlink(run) { NavigateUri = new Uri(item.LinkToFix), Cursor = Cursors.Hand };

                hyperlink.MouseEnter += btn_OnMouseEnter;
                hyperlink.MouseLeave += btn_OnMouseLeave;
                hyperlink.Cursor = Cursors.Hand;

                tbExpectedValue.Inlines.Add(hyperlink);

                // Navigation is replaced by a download of the link's URI to the Downloads folder.
                hyperlink.RequestNavigate += (sender, e) =>
                {
                    UiServices.SetBusyState(true);
                    SpinnerTextBottom.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowSuggestions_SpinnerTextBottomDownloadingPDFCreator.ToString());

                    // This sets TLS 1.2 on ServicePointManager, which applies to the whole process
                    // and not just this client.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                    App.log.Debug(" - DOWNLOADING: " + e.Uri.ToString() + " to  " + _FileNamePDFCreator + ".Download");

                    // Leftover temp and installer files are removed first, because File.Move in
                    // the completion handler throws if its destination already exists.
                    if (System.IO.File.Exists(_FileNamePDFCreator + ".Download"))
                    {
                        System.IO.File.Delete(_FileNamePDFCreator + ".Download");
                    }

                    if (System.IO.File.Exists(_FileNamePDFCreator))
                    {
                        System.IO.File.Delete(_FileNamePDFCreator);
                    }

                    // The list is hidden during the download, and the completion handler shows it
                    // again.
                    Spinner.Visibility = Visibility.Visible;
                    GrdBody.Visibility = Visibility.Hidden;

                    // The call returns immediately; progress and the result arrive through the
                    // handlers wired in the constructor.
                    _wc.DownloadFileAsync(new Uri(e.Uri.ToString()), _FileNamePDFCreator + ".Download");
                };
            }
            else
            {
                tbExpectedValue.Text = index + " - " + item.DiscardMessageToDisplay;
                tbExpectedValue.HorizontalAlignment = HorizontalAlignment.Left;
                tbExpectedValue.FontSize = 18;
                tbExpectedValue.MaxWidth = 740;
                tbExpectedValue.TextWrapping = TextWrapping.Wrap;
            }
        }

        private void btn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so leaving the link must clear it
            // again.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void btn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Wcs the download file completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AsyncCompletedEventArgs"/> instance containing the event data.</param>
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            App.log.Debug("STARTING");

            // A null Error marks a successful transfer; the temp file is then renamed to the final
            // installer name.
            if (e.Error == null)
            {
                if (System.IO.File.Exists(_FileNamePDFCreator + ".Download"))
                {
                    System.IO.File.Move(_FileNamePDFCreator + ".Download", _FileNamePDFCreator);
                }

                // The window closes only when the setup process started, and closing triggers the
                // handler that shows the owner again.
                if (_RunPDFCreatorSetup())
                {
                    Close();
                }
                else
                {
                    MessageBox.Show(LocalizationManager.GetResourceText(EnKeyLocalization.ErrorInExecutingPDFCreator_Setup.ToString()), "PDFCreator");
                }
            }
            else
            {
                if (System.IO.File.Exists(_FileNamePDFCreator + ".Download"))
                {
                    System.IO.File.Delete(_FileNamePDFCreator + ".Download");
                }

                MessageBox.Show(LocalizationManager.GetResourceText(EnKeyLocalization.ErrorInDownloading.ToString()) + (e.Error != null ? " : " + e.Error.Message : String.Empty), "PDFCreator");
            }

            // The busy state and spinner are reset on both paths, including after a successful
            // Close.
            UiServices.SetBusyState(false);
            Spinner.Visibility = Visibility.Hidden;
            GrdBody.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs the PDF creator setup.
        /// </summary>
        private bool _RunPDFCreatorSetup()
        {
            // Returns true only when Process.Start did not throw; a missing file or a failed start
            // is logged and gives false.
            bool started = false;
            if (System.IO.File.Exists(_FileNamePDFCreator))
            {
                try
                {
                    System.Diagnostics.Process.Start(_FileNamePDFCreator);
                    started = true;
                }
                catch (Exception ex)
                {
                    App.log.Error(ex);
                }
            }
            else
            {
                App.log.Error("File not Found = " + _FileNamePDFCreator);
            }

            return started;
        }

        /// <summary>
        /// Wcs the download progress changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DownloadProgressChangedEventArgs"/> instance containing the event data.</param>
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100 and is shown as text, for example "42%".
            SpinnerText.Text = e.ProgressPercentage.ToString() + "%";
        }

        /// <summary>
        /// Handles the Loaded event of the Suggestions control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Suggestions_Loaded(object sender, RoutedEventArgs e)
        {
            // The owner stays hidden until the Closing handler makes it visible.
            Owner.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Makes the owner visible again however the window is closed, also after the setup starts.
        /// </summary>
        private void Suggestions_Closing(object sender, CancelEventArgs e)
        {
            Owner.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Sets the text with localization.
        /// </summary>
        private void _SetTextWithLocalization()
        {
            this.Title = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_IMPROVEMENTS.ToString());
            TextBlockTitle.Text = LocalizationManager.GetResourceText(EnKeyLocalization.WindowGalrolixPerformanceMonitor_IMPROVEMENTS.ToString());
        }

        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
