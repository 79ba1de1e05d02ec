namespace GalleRex.Code
{
    /// <summary>
    /// Level of the error for a requisite check, showing the panel for alerting the user
    /// </summary> 
    public enum AlertColor { Red, Orange, Black };

    /// <summary>
    /// Type of check performed, on suggestion or prerequisite
    /// </summary> 
    public enum TypeCheck { Prerequisite, Suggestion };

    /// <summary>
    /// Which graphics card properties a check covers: only memory, only resolution, or both.
    /// </summary>
    public enum enTypeInfoGraphicCard { OnlyMemory, OnlyResolution, All }
}
