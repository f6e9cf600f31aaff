/*
 * Finds the repository root by walking up from the test's base directory until a folder holds
 * Program.slnx. It builds the path of another project's net48 output for the same build
 * configuration as this test assembly, so Debug tests load Debug builds.
 */
using System.IO;
using System.Reflection;

namespace Tests
{
    // Where the repository and the other projects' builds are, seen from this test assembly.
    static class Built
    {
        public static string Root
        {
            get
            {
                string dir = System.AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "Program.slnx")))
                {
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                }
                return dir;
            }
        }

        public static string Net48Exe(string project, string name)
        {
            string configuration = typeof(Built).Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>().Configuration;
            return Path.Combine(Root, project, "src", "bin", configuration, "net48", name);
        }
    }
}
