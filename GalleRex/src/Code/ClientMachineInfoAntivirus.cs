namespace ClientMachineInfo
{
    /// <summary>
    /// Real-time protection state decoded from the Security Center productState; Nothing when
    /// the product reported no state.
    /// </summary>
    public enum AntivirusState { Nothing, Active, Inactive }

    /// <summary>
    /// Antivirus product registered in the Windows Security Center. It derives from the nested
    /// GalleRex.ClientMachineInfo.InfoAntivirus so the report can read the list through either name.
    /// </summary>
    public class InfoAntivirus : GalleRex.ClientMachineInfo.InfoAntivirus
    {
    }
}
