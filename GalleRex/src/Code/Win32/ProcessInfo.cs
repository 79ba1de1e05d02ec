namespace Win32
{
    /// <summary>
    /// One running process with its private working set in bytes.
    /// </summary>
    public class ProcessInfo
    {
        public string Name { get; set; }
        public ulong WorkingSetPrivate { get; set; }
    }
}
