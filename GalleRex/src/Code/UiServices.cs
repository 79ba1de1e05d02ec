using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalrolixExperienceCommon.Code;
using MahApps.Metro.Controls;

namespace GalleRex.Code
{
    /// <summary>
    /// Busy state shared by the windows: each window registers its spinner, the spinner texts and
    /// itself right before calling SetBusyState, which then drives those controls.
    /// </summary>
    public static class UiServices
    {
        #region properties

        public static ProgressRing SpinnerProgRing { get; set; }

        public static TextBlock SpinnerProgRingText { get; set; }

        /// <summary>
        /// Registered by only some windows, so it may be null or still point to an earlier window.
        /// </summary>
        public static TextBlock SpinnerProgRingTextBottom { get; set; }

        public static Window MainWindow { get; set; }

        #endregion

        /// <summary>
        /// Starts (busy) or stops the registered spinner, shows or hides its texts and sets the wait
        /// cursor on the registered window. Must run on the UI thread.
        /// </summary>
        public static void SetBusyState(bool busy = true)
        {
            Visibility visibility = busy ? Visibility.Visible : Visibility.Collapsed;

            if (SpinnerProgRing != null)
            {
                SpinnerProgRing.IsActive = busy;
                SpinnerProgRing.Visibility = visibility;
            }
            if (SpinnerProgRingText != null)
            {
                SpinnerProgRingText.Visibility = visibility;
            }
            if (SpinnerProgRingTextBottom != null)
            {
                SpinnerProgRingTextBottom.Visibility = visibility;
            }

            // A cursor left over from the hover handlers would hide the window cursor.
            Mouse.OverrideCursor = null;
            if (MainWindow != null)
            {
                MainWindow.Cursor = busy ? Cursors.Wait : null;
            }
        }

        /// <summary>
        /// Whether the sign-in and KEI rows are shown: the KEI switch of the Web API status. Runs on
        /// a worker thread, so it touches no control.
        /// </summary>
        public static bool VisibleLogonKei()
        {
            return KCWebAPIManager.KEISWITCH_STATUS(AppConfigManager.URLINFOSTATUSWAPI);
        }
    }
}
