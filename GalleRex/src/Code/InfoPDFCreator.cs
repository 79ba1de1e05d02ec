using System;

namespace GalleRex.Code
{
    /// <summary>
    /// PDFCreator as found in the registry, with the versions Galrolix works with.
    /// </summary>
    public class InfoPDFCreator
    {
        public bool Installed { get; set; }

        public string Version { get; set; }

        public Version[] VersionsPDFCreatorCompliant { get; set; }
    }
}
