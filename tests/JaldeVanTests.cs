using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class JaldeVanTests
    {
        // JaldeVan under Mono, in a folder holding a copy of stubs/Driver; the install stand-in
        // leaves Driver/driver_state.txt and the uninstall one removes it.
        [Fact]
        public void Arguments_choose_the_install_or_the_uninstall_script()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string driver = Path.Combine(folder, "Driver");
            Directory.CreateDirectory(driver);
            foreach (string script in Directory.GetFiles(Path.Combine(Built.Root, "stubs", "Driver")))
            {
                File.Copy(script, Path.Combine(driver, Path.GetFileName(script)));  // keeps the run bit
            }
            string state = Path.Combine(driver, "driver_state.txt");
            try
            {
                RunJaldeVan(folder, "install");
                Assert.True(File.Exists(state));

                RunJaldeVan(folder, "uninstall");
                Assert.False(File.Exists(state));

                RunJaldeVan(folder, "");
                Assert.True(File.Exists(state));

                RunJaldeVan(folder, "uninstall");
                RunJaldeVan(folder, "repair");
                Assert.True(File.Exists(state));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static void RunJaldeVan(string folder, string argument)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Built.Net48Exe("003_JaldeVan", "JaldeVan.exe") + "\" " + argument);
            start.WorkingDirectory = folder;
            start.Environment["MONO_IOMAP"] = "all";
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
