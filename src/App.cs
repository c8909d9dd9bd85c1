/*
 * Entry point: builds one Logger and one InstallManager and runs Window1 with both. Media and
 * StandIn are read from beside the executable, and the log and install folder live under the
 * user's local application data. Staging sits under the temporary folder, where it outlasts the
 * process until an install deletes it.
 */
using System;
using System.IO;
using System.Windows;
using IXVEVO.CommonTools.CSI;
using IXVEVO.InstallManager.CSI;

namespace UserInterface_Test_WPF
{
    //
    // Start: the logger, the install manager and the test window
    //
    public class App : Application
    {
        /// <summary>
        /// WPF requires its UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            string exeFolder = AppDomain.CurrentDomain.BaseDirectory;
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CST Test Application");
            ILogger logger = new Logger(Path.Combine(dataFolder, "CSTTest.log"));
            IInstallManager installManager = new InstallManager(logger,
                                                                Path.Combine(exeFolder, "Media"),
                                                                Path.Combine(Path.GetTempPath(), "CST Test Staging"),
                                                                Path.Combine(dataFolder, "Installed"),
                                                                Path.Combine(exeFolder, "StandIn"));
            new App().Run(new Window1(logger, installManager));
        }
    }
}
