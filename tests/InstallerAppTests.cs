/*
 * Loads the built InstallerApp.exe and calls its static extractResource by reflection, passing
 * null as the instance, to write the embedded AlveRa_v115.msi to a temp file. It expects the
 * file's bytes to equal stubs/AlveRa_v115.msi, and deletes the temp file either way.
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class InstallerAppTests
    {
        [Fact]
        public void ExtractResource_writes_the_embedded_msi()
        {
            Assembly installer = Assembly.LoadFrom(Built.Net48Exe("001_InstallerApp", "InstallerApp.exe"));
            MethodInfo extractResource = installer.GetType("Installer_App.Program").GetMethod("extractResource");
            string output = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".msi");
            try
            {
                extractResource.Invoke(null, new object[] { "AlveRa_v115.msi", output });

                Assert.Equal(File.ReadAllBytes(Path.Combine(Built.Root, "stubs", "AlveRa_v115.msi")), File.ReadAllBytes(output));
            }
            finally
            {
                File.Delete(output);
            }
        }
    }
}
