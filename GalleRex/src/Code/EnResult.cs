namespace GalleRex.Code
{
    /// <summary>
    /// Result of a check whose outcome could not be read; Unknow is shown as the disk type when
    /// the Storage WMI query is not run.
    /// </summary>
    public enum EnResult { Unknow }
}
