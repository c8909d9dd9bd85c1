/*
 * Checks what Initialize reads from the copied Media folder and from the Installed and Staging
 * folders, and how the setup getters and setters behave before and after it. Each test gets its
 * own TestFolders and edits files there before creating the manager, because Initialize reads them
 * when it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IXVEVO.CommonTypes.CSI;
using Xunit;

namespace CSI.Tests
{
    public class SetupTests : IDisposable
    {
        private readonly TestFolders m_folders = new TestFolders();

        public void Dispose()
        {
            m_folders.Dispose();
        }

        [Fact]
        public void Initialize_ReadsTheShippedSetupData()
        {
            var manager = m_folders.NewManager();

            Assert.Equal(ReturnStatusType.FinishedSuccess, manager.Initialize());

            Assert.True(manager.IsInitialized);
            // A fresh temp root has no install record and no staged files, so none of these flags
            // may be set.
            Assert.False(manager.IsUninstall || manager.IsUpgrade || manager.IsReLaunch || manager.IsRebootNeeded);
            Assert.Equal("CST Sample Printer Software", manager.ProductInfo.Title);
            // These expectations are tied to the Product.xml shipped in src/Media and copied by
            // TestFolders, so changing that file means changing them.
            Assert.Equal(4, manager.NavigationPages.Count);
            Assert.Equal(new[] { SystemCheckClassificationType.SYSTEMCHECK_DISKSPACE, SystemCheckClassificationType.SYSTEMCHECK_MEDIA }, manager.SystemChecks);
            Assert.Equal(new[] { "Printer Driver", "Scan Utility", "User Guide" }, manager.InstallFeaturesAvailable.Select(f => f.Name));
            Assert.Equal(new[] { "Printer Driver" }, manager.InstallFeaturesAvailable.Where(f => f.IsCritical).Select(f => f.Name));
            Assert.Equal(new[] { DeviceConnectionType.USB, DeviceConnectionType.WIRED }, manager.ConnectionsSupported);
        }

        [Fact]
        public void BeforeInitialize_GettersThrowAndChecksAnswerNotInitialized()
        {
            var manager = m_folders.NewManager();

            // The getters throw before Initialize, while RunSystemChecks below returns
            // NotInitialized instead of throwing.
            var ex = Assert.Throws<InvalidOperationException>(() => manager.ProductInfo);
            Assert.Contains("not initialized", ex.Message);
            Assert.Throws<InvalidOperationException>(() => manager.InstallFeaturesSelected);
            Assert.Throws<InvalidOperationException>(() => manager.ConnectionSelection);
            Assert.Equal(ReturnStatusType.NotInitialized, manager.RunSystemChecks(false));
        }

        [Fact]
        public void Initialize_FailsOnMissingOrBadProductXml()
        {
            var manager = m_folders.NewManager();
            string productFile = Path.Combine(m_folders.Media, "Product.xml");

            // Truncated XML and then a missing file must both give FinishedFailure without
            // throwing, and IsInitialized stays false after the failures.
            File.WriteAllText(productFile, "<ProductInfo><Title>");
            Assert.Equal(ReturnStatusType.FinishedFailure, manager.Initialize());

            File.Delete(productFile);
            Assert.Equal(ReturnStatusType.FinishedFailure, manager.Initialize());
            Assert.False(manager.IsInitialized);
        }

        /// <summary>
        /// A record whose version is 1.0.0 is expected to mark an uninstall, and an older 0.9.0
        /// record an upgrade. The record is a serialized ProductInfo in the Installed folder.
        /// </summary>
        [Theory]
        [InlineData("1.0.0", true, false)]
        [InlineData("0.9.0", false, true)]
        public void Initialize_SetsUninstallOrUpgradeFromTheInstallRecord(string recordVersion, bool isUninstall, bool isUpgrade)
        {
            Directory.CreateDirectory(m_folders.Installed);
            using (var stream = File.Create(Path.Combine(m_folders.Installed, "InstallRecord.xml")))
            {
                new XmlSerializer(typeof(ProductInfo)).Serialize(stream, new ProductInfo { Title = "old", Version = recordVersion });
            }
            var manager = m_folders.NewManager();

            manager.Initialize();

            Assert.Equal(isUninstall, manager.IsUninstall);
            Assert.Equal(isUpgrade, manager.IsUpgrade);
        }

        [Fact]
        public void Initialize_SetsReLaunchWhenStagedFilesAreLeft()
        {
            // Any file left under Staging should make Initialize treat the run as a relaunch.
            Directory.CreateDirectory(Path.Combine(m_folders.Staging, "Driver"));
            File.WriteAllText(Path.Combine(m_folders.Staging, "Driver", "driver.inf"), "left over");
            var manager = m_folders.NewManager();

            manager.Initialize();

            Assert.True(manager.IsReLaunch);
        }

        [Fact]
        public void RunSystemChecks_PassesOnTheShippedMediaAndFailsWhenAFeatureFolderIsMissing()
        {
            var manager = m_folders.NewManager();
            manager.Initialize();
            manager.InstallFeaturesSelected = manager.InstallFeaturesAvailable;

            Assert.Equal(ReturnStatusType.FinishedSuccess, manager.RunSystemChecks(false));

            // Guide holds the files of one of the selected features, so removing it makes the
            // media check fail.
            Directory.Delete(Path.Combine(m_folders.Media, "Guide"), true);
            Assert.Equal(ReturnStatusType.FinishedFailure, manager.RunSystemChecks(true));
        }

        [Fact]
        public void InstallFeaturesSelected_KeepsACopyOfTheList()
        {
            var manager = m_folders.NewManager();
            manager.Initialize();
            var windowList = new List<CustomerVisibleFeature>(manager.InstallFeaturesAvailable);

            // The setter must copy the list: after the caller clears its own list and adds one
            // feature, the manager still holds all three.
            manager.InstallFeaturesSelected = windowList;
            windowList.Clear();
            windowList.Add(manager.InstallFeaturesAvailable[0]);

            Assert.Equal(3, manager.InstallFeaturesSelected.Count);
        }

        [Fact]
        public void ConnectionSelection_KeepsASupportedTypeAndRefusesOthers()
        {
            string productFile = Path.Combine(m_folders.Media, "Product.xml");
            // Removing the USB entry from Product.xml leaves WIRED as the only supported
            // connection.
            File.WriteAllText(productFile, File.ReadAllText(productFile).Replace("<DeviceConnectionType>USB</DeviceConnectionType>", ""));
            var manager = m_folders.NewManager();
            manager.Initialize();

            manager.ConnectionSelection = DeviceConnectionType.WIRED;
            Assert.Equal(DeviceConnectionType.WIRED, manager.ConnectionSelection);

            // Setting an unsupported type throws ArgumentException and keeps the earlier
            // selection.
            Assert.Throws<ArgumentException>(() => manager.ConnectionSelection = DeviceConnectionType.USB);
            Assert.Equal(DeviceConnectionType.WIRED, manager.ConnectionSelection);
        }
    }
}
