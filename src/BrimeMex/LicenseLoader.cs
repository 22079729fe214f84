namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex {
    internal static class LicenseLoader {

        static Aspose.Diagram.License License { get; set; }

        /// <summary>
        /// Loads the diagram licence file.
        /// This is danger territory, if used incorrectly we will reach the Aspose
        /// evaluation period limits, so please be careful.
        /// </summary>
        internal static void EnsureLicenseIsLoaded() {
            // Every call builds a new License and reads the file again; repeat calls are not
            // skipped.
            License = new Aspose.Diagram.License();
            License.SetLicense( "Aspose.Total.lic" );
        }
    }
}
