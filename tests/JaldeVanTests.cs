/*
 * Runs JaldeVan.exe under Mono with each argument in turn and checks Driver/driver_state.txt
 * afterwards. Install creates the file and uninstall removes it; an empty argument and "repair"
 * each bring it back, as install does. Each run starts in another folder, so the scripts must be
 * found beside the executable rather than in the working directory.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class JaldeVanTests
    {
        // JaldeVan under Mono, copied beside a copy of stubs/Driver and started from another
        // folder; the install stand-in leaves Driver/driver_state.txt and the uninstall one removes it.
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
            string jaldeVan = Path.Combine(folder, "JaldeVan.exe");
            File.Copy(Built.Net48Exe("003_JaldeVan", "JaldeVan.exe"), jaldeVan);
            string elsewhere = Directory.CreateDirectory(Path.Combine(folder, "elsewhere")).FullName;
            string state = Path.Combine(driver, "driver_state.txt");
            try
            {
                RunJaldeVan(jaldeVan, elsewhere, "install");
                Assert.True(File.Exists(state));

                RunJaldeVan(jaldeVan, elsewhere, "uninstall");
                Assert.False(File.Exists(state));

                RunJaldeVan(jaldeVan, elsewhere, "");
                Assert.True(File.Exists(state));

                RunJaldeVan(jaldeVan, elsewhere, "uninstall");
                RunJaldeVan(jaldeVan, elsewhere, "repair");
                Assert.True(File.Exists(state));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static void RunJaldeVan(string jaldeVan, string folder, string argument)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + jaldeVan + "\" " + argument);
            start.WorkingDirectory = folder;
            // MONO_IOMAP=all makes Mono match paths without regard to case and accept backslashes
            // as separators.
            start.Environment["MONO_IOMAP"] = "all";
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before waiting, so a full pipe cannot block the child
                // process and the wait along with it.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Every run must exit with 0, whichever script it chose.
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
