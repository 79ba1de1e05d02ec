/*
 * Holds two UI flags; by default NoReqOs is false and ViewLogonKei is true.
 */
namespace GalleRex
{
    public class UISettingsPerformanceMonitor
    {
        public UISettingsPerformanceMonitor()
        {
            NoReqOs = false;
            ViewLogonKei = true;
        }
        public bool NoReqOs { get; set; }
        public bool ViewLogonKei { get; set; }
    }
}
