/*
 * Gives each test a private temporary root holding a copy of the Media folder from the test output
 * directory and an empty StandIn folder. It also supplies the paths of Staging and Installed,
 * which are not created here.
 */
using System;
using System.IO;
using IXVEVO.CommonTools.CSI;
using IXVEVO.InstallManager.CSI;

namespace CSI.Tests
{
    // Temporary folders laid out as the App lays them out, with a copy of the shipped src/Media.
    public sealed class TestFolders : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps separate instances from sharing folders.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "csi-tests-" + Guid.NewGuid().ToString("N"));
        public string Media { get { return Path.Combine(Root, "Media"); } }
        public string Staging { get { return Path.Combine(Root, "Staging"); } }
        public string Installed { get { return Path.Combine(Root, "Installed"); } }
        public string StandIn { get { return Path.Combine(Root, "StandIn"); } }

        public TestFolders()
        {
            string shipped = Path.Combine(AppContext.BaseDirectory, "Media");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                // The relative path keeps each file's subfolder, such as Driver/driver.inf.
                string target = Path.Combine(Media, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Directory.CreateDirectory(StandIn);
        }

        public InstallManager NewManager()
        {
            return new InstallManager(new Logger(Path.Combine(Root, "test.log")), Media, Staging, Installed, StandIn);
        }

        public void Dispose()
        {
            // The recursive delete removes everything the test and manager wrote, the log
            // included.
            Directory.Delete(Root, true);
        }
    }
}
