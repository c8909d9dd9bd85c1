/*
 * Runs the install steps end to end on the copied media: Initialize, selecting features,
 * PrepareToInstall, Install, Uninstall and USB plug-in handling. An EventLog hooked to the manager
 * records events in order, and each Until call consumes them up to the next completion event of
 * the named type, so later calls see only later events. Success is checked both in the events and
 * in the files left in the Installed and Staging folders, and a second manager created afterwards
 * shows what the install record says.
 */
using System;
using System.IO;
using System.Linq;
using IXVEVO.CommonTools.CSI;
using IXVEVO.CommonTypes.CSI;
using Xunit;

namespace CSI.Tests
{
    public class StepTests : IDisposable
    {
        private readonly TestFolders m_folders = new TestFolders();

        public void Dispose()
        {
            m_folders.Dispose();
        }

        /// <summary>
        /// Until stops on a completion event, so the last event in its list is always one.
        /// </summary>
        private static CompletionEventData Completion(System.Collections.Generic.List<StatusEventData> events)
        {
            return (CompletionEventData)events.Last();
        }

        [Fact]
        public void PrepareThenInstall_PutsTheSelectedFeaturesIntoTheInstallFolder()
        {
            var manager = m_folders.NewManager();
            var log = new EventLog(manager);
            manager.Initialize();
            manager.InstallFeaturesSelected = manager.InstallFeaturesAvailable;

            Assert.Equal(ReturnStatusType.InProgress, manager.PrepareToInstall(true));
            var prepared = log.Until(StatusEventType.PREPARE_TO_INSTALL);
            Assert.Equal(ReturnStatusType.FinishedSuccess, Completion(prepared).ReturnStatus);
            // There are three progress events besides the completion, matching the three selected
            // features, and the install below expects the same.
            Assert.Equal(3, prepared.Count(e => !(e is CompletionEventData) && e.EventType == StatusEventType.PREPARE_TO_INSTALL));
            Assert.Equal(100, manager.PrepareToInstallPercentComplete);

            Assert.Equal(ReturnStatusType.InProgress, manager.Install(true, null));
            var installed = log.Until(StatusEventType.INSTALL);
            Assert.Equal(ReturnStatusType.FinishedSuccess, Completion(installed).ReturnStatus);
            Assert.Equal(3, installed.Count(e => !(e is CompletionEventData) && e.EventType == StatusEventType.INSTALL));
            Assert.Equal(100, manager.InstallPercentComplete);
            Assert.True(manager.DataTransfered > 0);
            // Install was passed true here and a reboot is expected; the uninstall test passes
            // false and expects none.
            Assert.True(manager.IsRebootNeeded);
            foreach (string file in new[] { "Driver/driver.inf", "Scan/scan.cfg", "Guide/guide.txt" })
            {
                Assert.Equal(File.ReadAllText(Path.Combine(m_folders.Media, file)), File.ReadAllText(Path.Combine(m_folders.Installed, file)));
            }
            // Installing is expected to remove the Staging folder once the files are in place.
            Assert.False(Directory.Exists(m_folders.Staging));

            var later = m_folders.NewManager();
            later.Initialize();
            Assert.True(later.IsUninstall);
        }

        [Fact]
        public void Uninstall_RemovesTheInstalledFilesAndTheRecord()
        {
            var manager = m_folders.NewManager();
            manager.Initialize();
            manager.InstallFeaturesSelected = manager.InstallFeaturesAvailable.Where(f => f.IsCritical).ToList();
            manager.PrepareToInstall(false);
            manager.Install(false, null);
            Assert.False(manager.IsRebootNeeded);
            // The log is attached only after installing, so its first event belongs to the
            // uninstall.
            var log = new EventLog(manager);

            // Uninstall returns FinishedSuccess directly rather than InProgress, yet its events
            // must still arrive.
            Assert.Equal(ReturnStatusType.FinishedSuccess, manager.Uninstall(false));

            var events = log.Until(StatusEventType.UNINSTALL);
            Assert.Equal(StatusEventType.UNINSTALL, events[0].EventType);
            Assert.Equal(ReturnStatusType.FinishedSuccess, Completion(events).ReturnStatus);
            Assert.Equal(100, manager.UninstallPercentComplete);
            // The Installed folder itself must remain, since GetFileSystemEntries throws on a
            // missing folder, but it must be empty, with the record removed too.
            Assert.Empty(Directory.GetFileSystemEntries(m_folders.Installed));
            var later = m_folders.NewManager();
            later.Initialize();
            Assert.False(later.IsUninstall);
        }

        [Fact]
        public void Steps_EndInTheirCompletionEventWhenTheyFailEarly()
        {
            var manager = m_folders.NewManager();
            var log = new EventLog(manager);

            Assert.Equal(ReturnStatusType.NotInitialized, manager.PrepareToInstall(true));
            Assert.Equal(ReturnStatusType.NotInitialized, Completion(log.Until(StatusEventType.PREPARE_TO_INSTALL)).ReturnStatus);

            manager.Initialize();
            // No features are selected yet, so preparing fails.
            Assert.Equal(ReturnStatusType.FinishedFailure, manager.PrepareToInstall(false));
            Assert.Equal(ReturnStatusType.FinishedFailure, Completion(log.Until(StatusEventType.PREPARE_TO_INSTALL)).ReturnStatus);

            manager.InstallFeaturesSelected = manager.InstallFeaturesAvailable;
            // Install without a prior PrepareToInstall first returns InProgress and only then
            // reports failure through its completion event.
            Assert.Equal(ReturnStatusType.InProgress, manager.Install(true, null));
            Assert.Equal(ReturnStatusType.FinishedFailure, Completion(log.Until(StatusEventType.INSTALL)).ReturnStatus);

            Assert.Equal(ReturnStatusType.FinishedFailure, manager.Uninstall(false));
            Assert.Equal(ReturnStatusType.FinishedFailure, Completion(log.Until(StatusEventType.UNINSTALL)).ReturnStatus);
        }

        [Fact]
        public void PluggedInPrinter_GetsThePreparedFeaturesAndUnpluggingDisconnects()
        {
            var manager = m_folders.NewManager();
            manager.Initialize();
            manager.InstallFeaturesSelected = manager.InstallFeaturesAvailable;
            manager.PrepareToInstall(false);
            var log = new EventLog(manager);
            // Creating a file in the usb folder counts as plugging in a printer named after the
            // file.
            Assert.Equal(ReturnStatusType.FinishedSuccess, manager.ListenForPnPEvents());
            string printer = Path.Combine(m_folders.StandIn, "usb", "printer-1");

            File.WriteAllText(printer, "");

            var events = log.Until(StatusEventType.PNPCONNECTCOMPLETE);
            Assert.Equal(StatusEventType.PNPCONNECTSTART, events[0].EventType);
            Assert.Equal(new[] { StatusEventType.PNPCONNECTCOMPLETE }, events.Skip(1).Select(e => e.EventType).Distinct());
            // One start event is followed by four connect-complete events, the last of which is
            // the completion.
            Assert.Equal(5, events.Count);
            Assert.Equal(ReturnStatusType.FinishedSuccess, Completion(events).ReturnStatus);
            Assert.Equal(100, manager.PnPPercentComplete);
            Assert.True(File.Exists(Path.Combine(m_folders.Installed, "Driver", "driver.inf")));

            File.Delete(printer);
            // Deleting the file must give exactly one event, the disconnect, which is itself a
            // completion event.
            Assert.Single(log.Until(StatusEventType.PNPDISCONNECT));
        }

        [Fact]
        public void SuppressedPnP_ReportsNothingUntilUnsuppressed()
        {
            var manager = m_folders.NewManager();
            manager.Initialize();
            var log = new EventLog(manager);
            manager.ListenForPnPEvents();
            manager.SuppressPnPEvents();

            File.WriteAllText(Path.Combine(m_folders.StandIn, "usb", "suppressed"), "");
            // The pause lets the watcher deliver the suppressed file's event before unsuppressing;
            // without it, that event could arrive late and be reported.
            System.Threading.Thread.Sleep(500);
            manager.UnSuppressPnPEvents();
            File.WriteAllText(Path.Combine(m_folders.StandIn, "usb", "reported"), "");

            var events = log.Until(StatusEventType.PNPCONNECTCOMPLETE);
            // The first event names the file, so nothing from the suppressed file was queued.
            Assert.Equal("reported", events[0].Message);
            Assert.Equal(2, events.Count);
        }
    }
}
