namespace NSpeedTest.Models
{
    /// <summary>
    /// Stand-in for NSpeedTest's settings model.
    /// </summary>
    public class Settings
    {
    }
}
