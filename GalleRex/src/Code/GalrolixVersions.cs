namespace GalleRex.Code
{
    /// <summary>
    /// One installed Galrolix product, as its uninstall entry names it.
    /// </summary>
    public class GalrolixVersions
    {
        public string ProductName { get; set; }

        /// <summary>
        /// Country edition: what follows the product name in the entry's DisplayName.
        /// </summary>
        public string Country { get; set; }

        public string Version { get; set; }
    }
}
