/*
 * Drives a setup from files. Initialize reads Product.xml and the install record to set the flags;
 * PrepareToInstall copies the selected features from media to staging; Install copies them on to
 * the install folder, writes the record and deletes staging; Uninstall removes what the record
 * lists. Every step goes through RunStep and RunToCompletion, which run it inline or on a
 * background thread, turn exceptions into FinishedFailure and end in one completion event. A
 * printer plugged into UsbBusStandIn installs the staged selection the same way. Network discovery
 * filters NetworkStandIn's printers on its own thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using IXVEVO.CommonTypes.CSI;
using IXVEVO.CommonTools.CSI;
using IXVEVO.Stubs.CSI;

namespace IXVEVO.InstallManager.CSI
{
    //
    // Reads the product's setup data, checks the system, stages and installs the
    // selected features, handles PnP printers and finds network printers.
    //
    public class InstallManager : IInstallManager
    {
        private const string c_productFile = "Product.xml";
        /// <summary>
        /// The record lives in the install folder, and its presence there is what ReadInstallRecord
        /// treats as an installed product.
        /// </summary>
        private const string c_installRecordFile = "InstallRecord.xml";

        private readonly ILogger m_logger;
        private readonly string m_mediaFolder;
        private readonly string m_stagingFolder;
        private readonly string m_installFolder;
        private readonly string m_standInFolder;

        /// <summary>
        /// Null until Initialize succeeds; reads go through the Product property, which guards
        /// them.
        /// </summary>
        private ProductInfo m_productInfo;
        /// <summary>
        /// Reset to empty on every successful Initialize; the setter stores a copy, so later
        /// changes to the caller's list do not reach it.
        /// </summary>
        private List<CustomerVisibleFeature> m_featuresSelected = new List<CustomerVisibleFeature>();
        private DeviceConnectionType m_connectionSelection;
        private bool m_isInitialized;
        private bool m_isRebootNeeded;
        private bool m_isReLaunch;
        private bool m_isUninstall;
        private bool m_isUpgrade;
        /// <summary>
        /// Written and read through Interlocked, because the window reads this 64-bit counter while
        /// a worker thread updates it.
        /// </summary>
        private long m_dataTransfered;
        /// <summary>
        /// The volatile percent fields are written by the worker thread and polled by the window.
        /// </summary>
        private volatile int m_prepareToInstallPercent;
        private volatile int m_installPercent;
        private volatile int m_uninstallPercent;
        private volatile int m_pnpPercent;
        private volatile bool m_isPnPSuppressed;
        private UsbBusStandIn m_usbBus;
        /// <summary>
        /// Names the printer whose connect ran last; only an unplug of that same printer raises
        /// PnPDisconnect.
        /// </summary>
        private string m_pnpDevice;
        private readonly NetworkStandIn m_network;
        private volatile bool m_stopNetworkDiscovery;
        private volatile bool m_isNetworkDeviceDiscoveryDone;
        private volatile int m_networkDiscoveryPercent;
        /// <summary>
        /// Replaced whole at the end of each discovery and never changed in place, so a reader
        /// holds either the previous list or the new one.
        /// </summary>
        private volatile List<Installer_NetworkPrinter> m_discoveredDevices = new List<Installer_NetworkPrinter>();
        private Installer_NetworkPrinterPort m_currentNetworkPrinterPort;

        //
        // Constructor: the media folder holds Product.xml and the features' folders,
        // the stand-in folder the machine's devices (see stubs/).
        //
        public InstallManager(ILogger logger, string mediaFolder, string stagingFolder, string installFolder, string standInFolder)
        {
            m_logger = logger;
            m_mediaFolder = mediaFolder;
            m_stagingFolder = stagingFolder;
            m_installFolder = installFolder;
            m_standInFolder = standInFolder;
            m_network = new NetworkStandIn(standInFolder);
        }

        //
        // Setup data and flags
        //
        public ReturnStatusType Initialize()
        {
            try
            {
                // A missing or unreadable Product.xml lands in the catch, leaves the manager
                // uninitialized and answers FinishedFailure.
                m_productInfo = ReadProductInfo(Path.Combine(m_mediaFolder, c_productFile));
                ProductInfo installed = ReadInstallRecord();
                // With a record, the same version means uninstall and another version means
                // upgrade; without one both are false. Example: record "1.0" with media "1.0" sets
                // IsUninstall, with media "2.0" sets IsUpgrade.
                m_isUninstall = installed != null && installed.Version == m_productInfo.Version;
                m_isUpgrade = installed != null && installed.Version != m_productInfo.Version;
                // Files still in staging mean an earlier PrepareToInstall was not followed by an
                // Install, which deletes staging.
                m_isReLaunch = Directory.Exists(m_stagingFolder) && Directory.EnumerateFileSystemEntries(m_stagingFolder).Any();
                m_featuresSelected = new List<CustomerVisibleFeature>();
                m_isInitialized = true;
                return ReturnStatusType.FinishedSuccess;
            }
            catch (Exception ex)
            {
                m_logger.LogVerbose("Initialize failed: " + ex.Message, LogCat.LOGCAT_INSTALLMANAGER, LogVerb.LOGVERB_ERROR);
                m_isInitialized = false;
                return ReturnStatusType.FinishedFailure;
            }
        }

        public bool IsInitialized { get { return m_isInitialized; } }
        public bool IsRebootNeeded { get { return m_isRebootNeeded; } }
        public bool IsReLaunch { get { return m_isReLaunch; } }
        public bool IsUninstall { get { return m_isUninstall; } }
        public bool IsUpgrade { get { return m_isUpgrade; } }

        /// <summary>
        /// These go through Product, so they throw InvalidOperationException before Initialize
        /// succeeds.
        /// </summary>
        public ProductInfo ProductInfo { get { return Product; } }
        public List<NavigationPageItem> NavigationPages { get { return Product.NavigationPages; } }
        public List<SystemCheckClassificationType> SystemChecks { get { return Product.SystemChecks; } }
        public List<CustomerVisibleFeature> InstallFeaturesAvailable { get { return Product.Features; } }
        public List<DeviceConnectionType> ConnectionsSupported { get { return Product.ConnectionsSupported; } }

        public List<CustomerVisibleFeature> InstallFeaturesSelected
        {
            get { RequireInitialized(); return m_featuresSelected; }
            set { RequireInitialized(); m_featuresSelected = new List<CustomerVisibleFeature>(value); }
        }

        public DeviceConnectionType ConnectionSelection
        {
            get { RequireInitialized(); return m_connectionSelection; }
            set
            {
                // ConnectionsSupported throws before Initialize, so this setter does too. Until it
                // is set, the selection is USB, the enum's zero value, whether or not the product
                // lists it.
                if (!ConnectionsSupported.Contains(value))
                {
                    throw new ArgumentException("The product does not support the connection " + value + ".");
                }
                m_connectionSelection = value;
            }
        }

        //
        // System checks: each check the product lists, each result logged
        //
        public ReturnStatusType RunSystemChecks(bool stopOnFirstFailure)
        {
            // An empty SystemChecks list answers FinishedSuccess.
            if (!m_isInitialized)
            {
                return ReturnStatusType.NotInitialized;
            }
            bool allPassed = true;
            foreach (SystemCheckClassificationType check in m_productInfo.SystemChecks)
            {
                bool passed = RunSystemCheck(check);
                m_logger.LogVerbose("System check " + check + (passed ? " passed" : " failed"), LogCat.LOGCAT_INSTALLMANAGER, LogVerb.LOGVERB_FUNCTION);
                allPassed = allPassed && passed;
                // Every result is logged before this test, so with stopOnFirstFailure the log ends
                // at the first failure.
                if (!passed && stopOnFirstFailure)
                {
                    break;
                }
            }
            return allPassed ? ReturnStatusType.FinishedSuccess : ReturnStatusType.FinishedFailure;
        }

        private bool RunSystemCheck(SystemCheckClassificationType check)
        {
            switch (check)
            {
                case SystemCheckClassificationType.SYSTEMCHECK_DISKSPACE:
                    // Needed space is the total size of the selected features' media folders, a
                    // missing folder counting zero, so with nothing selected this check passes.
                    long needed = m_featuresSelected.Sum(f => FolderSize(Path.Combine(m_mediaFolder, f.MediaFolder)));
                    // Free space is measured on the drive holding the install folder, taken from
                    // the root of its full path.
                    DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(m_installFolder)));
                    return drive.AvailableFreeSpace >= needed;
                case SystemCheckClassificationType.SYSTEMCHECK_MEDIA:
                    // Covers every feature the product lists, not only the selected ones.
                    return m_productInfo.Features.All(f => Directory.Exists(Path.Combine(m_mediaFolder, f.MediaFolder)));
                default:
                    // A check kind with no case here fails.
                    return false;
            }
        }

        //
        // Prepare, install and uninstall
        //
        public event EventHandler StatusEvent;
        public event EventHandler PrepareToInstallComplete;
        public event EventHandler InstallComplete;
        public event EventHandler UninstallComplete;

        public ReturnStatusType PrepareToInstall(bool runAsync)
        {
            return RunStep(runAsync, StatusEventType.PREPARE_TO_INSTALL, () =>
            {
                // Each selected feature's folder goes from media to staging. An empty selection
                // throws in RequireSelection, which RunToCompletion turns into FinishedFailure
                // with that message.
                CopyFeatures(RequireSelection(m_featuresSelected), m_mediaFolder, m_stagingFolder, StatusEventType.PREPARE_TO_INSTALL, percent => m_prepareToInstallPercent = percent);
                return ReturnStatusType.FinishedSuccess;
            });
        }

        // features null: the selected features
        public ReturnStatusType Install(bool runAsync, List<CustomerVisibleFeature> features)
        {
            // features is read when the step runs, so with runAsync a null takes the selection as
            // it stands when the worker starts.
            return RunStep(runAsync, StatusEventType.INSTALL,
                           () => InstallStaged(features ?? m_featuresSelected, StatusEventType.INSTALL, percent => m_installPercent = percent));
        }

        public ReturnStatusType Uninstall(bool runAsync)
        {
            return RunStep(runAsync, StatusEventType.UNINSTALL, () =>
            {
                // Works from the record rather than the selection, so every feature installed so
                // far is removed.
                ProductInfo record = ReadInstallRecord();
                if (record == null)
                {
                    throw new InvalidOperationException("Nothing is installed.");
                }
                List<CustomerVisibleFeature> features = record.Features;
                // Feature folders no longer in the install folder are skipped.
                List<string> folders = features.Select(f => Path.Combine(m_installFolder, f.MediaFolder)).Where(Directory.Exists).ToList();
                List<string> files = folders.SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories)).ToList();
                m_uninstallPercent = 0;
                for (int i = 0; i < files.Count; i++)
                {
                    File.Delete(files[i]);
                    // Percent is by file count: 4 files give 25, 50, 75 and 100. With no files the
                    // loop is skipped and the later assignment sets 100.
                    m_uninstallPercent = (i + 1) * 100 / files.Count;
                    RaiseStatus(StatusEventType.UNINSTALL, "Removed " + files[i]);
                }
                // Deleting the folders after the files also removes emptied subfolders; the record
                // goes last.
                folders.ForEach(folder => Directory.Delete(folder, true));
                File.Delete(InstallRecordFile);
                m_uninstallPercent = 100;
                // IsRebootNeeded only ever turns on here; nothing in this class clears it.
                m_isRebootNeeded = m_isRebootNeeded || features.Any(f => f.IsRebootNeeded);
                return ReturnStatusType.FinishedSuccess;
            });
        }

        /// <summary>
        /// Interlocked.Read pairs with the Interlocked.Exchange writes in CopyFeatures.
        /// </summary>
        public long DataTransfered { get { return Interlocked.Read(ref m_dataTransfered); } }
        public int PrepareToInstallPercentComplete { get { return m_prepareToInstallPercent; } }
        public int InstallPercentComplete { get { return m_installPercent; } }
        public int UninstallPercentComplete { get { return m_uninstallPercent; } }

        //
        // Plug and Play: printers on the USB stand-in (stubs/)
        //
        public event EventHandler PnPConnectStart;
        public event EventHandler PnPConnectComplete;
        public event EventHandler PnPDisconnect;

        public ReturnStatusType SuppressPnPEvents()
        {
            // While suppressed, plug and unplug notifications are dropped, not queued.
            m_isPnPSuppressed = true;
            return ReturnStatusType.FinishedSuccess;
        }

        public ReturnStatusType UnSuppressPnPEvents()
        {
            m_isPnPSuppressed = false;
            return ReturnStatusType.FinishedSuccess;
        }

        public ReturnStatusType ListenForPnPEvents()
        {
            if (!m_isInitialized)
            {
                return ReturnStatusType.NotInitialized;
            }
            // The bus is created and subscribed once, so repeated calls never attach the handlers
            // twice; Start runs on every call.
            if (m_usbBus == null)
            {
                m_usbBus = new UsbBusStandIn(m_standInFolder);
                m_usbBus.PrinterPluggedIn += OnPrinterPluggedIn;
                m_usbBus.PrinterUnplugged += OnPrinterUnplugged;
            }
            m_usbBus.Start();
            return ReturnStatusType.FinishedSuccess;
        }

        // Only signals the stand-in to stop: it does not wait for a connect in progress
        public ReturnStatusType StopListeningForPnPEvents()
        {
            if (m_usbBus != null)
            {
                m_usbBus.Stop();
            }
            return ReturnStatusType.FinishedSuccess;
        }

        public int PnPPercentComplete { get { return m_pnpPercent; } }

        // A printer plugged in: the prepared features are installed for it
        private void OnPrinterPluggedIn(string device)
        {
            if (m_isPnPSuppressed)
            {
                return;
            }
            // Runs on the thread that raises PrinterPluggedIn and installs the staged selection
            // there. PnPConnectStart carries InProgress and the device name as message;
            // PnPConnectComplete carries the final status.
            m_pnpDevice = device;
            m_pnpPercent = 0;
            RaiseCompletion(StatusEventType.PNPCONNECTSTART, ReturnStatusType.InProgress, device);
            RunToCompletion(StatusEventType.PNPCONNECTCOMPLETE,
                            () => InstallStaged(m_featuresSelected, StatusEventType.PNPCONNECTCOMPLETE, percent => m_pnpPercent = percent));
        }

        private void OnPrinterUnplugged(string device)
        {
            // An unplug of any other device, or one arriving while suppressed, is ignored.
            if (m_isPnPSuppressed || device != m_pnpDevice)
            {
                return;
            }
            m_pnpDevice = null;
            RaiseCompletion(StatusEventType.PNPDISCONNECT, ReturnStatusType.FinishedSuccess, device);
        }

        //
        // Network: printers on the network stand-in (stubs/)
        //
        public event EventHandler NetworkDeviceDiscoveryComplete;

        public bool IsFireWallEnabled { get { return m_network.IsFireWallEnabled; } }
        /// <summary>
        /// These report what the operating system supports, not whether a network is reachable.
        /// </summary>
        public bool IsIPv4Available { get { return Socket.OSSupportsIPv4; } }
        public bool IsIPv6Available { get { return Socket.OSSupportsIPv6; } }
        public bool IsNetworkDeviceDiscoveryDone { get { return m_isNetworkDeviceDiscoveryDone; } }
        public int NetworkDeviceDiscoveryPercentComplete { get { return m_networkDiscoveryPercent; } }
        public Installer_NetworkPrinterPort CurrentNetworkPrinterPort { get { return m_currentNetworkPrinterPort; } }

        // Searches the network stand-in's printers in the background; the completion event ends every start
        public ReturnStatusType StartNetworkDeviceDiscovery(string searchString, string inputString, DeviceDiscoveryType discoveryType)
        {
            // Resetting before the thread starts means a stop signalled earlier cannot end the new
            // run, and IsNetworkDeviceDiscoveryDone reads false until it finishes; Initialize is
            // not checked.
            m_stopNetworkDiscovery = false;
            m_isNetworkDeviceDiscoveryDone = false;
            m_networkDiscoveryPercent = 0;
            new Thread(() => RunToCompletion(StatusEventType.NETWORKDISCOVERYCOMPLETE, () => DiscoverNetworkDevices(searchString, inputString, discoveryType))) { IsBackground = true }.Start();
            return ReturnStatusType.InProgress;
        }

        // Only signals: the running discovery ends after the printer it is on
        public ReturnStatusType StopNetworkDeviceDiscovery()
        {
            m_stopNetworkDiscovery = true;
            return ReturnStatusType.FinishedSuccess;
        }

        public List<Installer_NetworkPrinter> GetDiscoveredNetworkDevices()
        {
            // Returns the list from the last finished discovery, empty before any; a running
            // discovery leaves the previous list in place until it ends.
            return m_discoveredDevices;
        }

        public ReturnStatusType BuildNetworkPrintPath(Installer_NetworkPrinter printer)
        {
            // A printer with HostName "printer1" and an empty IPv4Address gets the port
            // "IP_printer1".
            string address = string.IsNullOrEmpty(printer.IPv4Address) ? printer.HostName : printer.IPv4Address;
            m_currentNetworkPrinterPort = new Installer_NetworkPrinterPort { PortName = "IP_" + address };
            return ReturnStatusType.FinishedSuccess;
        }

        private ReturnStatusType DiscoverNetworkDevices(string searchString, string inputString, DeviceDiscoveryType discoveryType)
        {
            List<Installer_NetworkPrinter> printers = m_network.Printers();
            List<Installer_NetworkPrinter> found = new List<Installer_NetworkPrinter>();
            for (int i = 0; i < printers.Count && !m_stopNetworkDiscovery; i++)
            {
                if (IsMatch(printers[i], searchString, inputString, discoveryType))
                {
                    found.Add(printers[i]);
                }
                // Percent is by printers searched: 3 printers give 33, 66 and 100. With none the
                // loop is skipped and 100 is set below.
                m_networkDiscoveryPercent = (i + 1) * 100 / printers.Count;
                RaiseStatus(StatusEventType.NETWORKDISCOVERYCOMPLETE, "Searched " + printers[i].Model + " " + printers[i].HostName);
            }
            // A stopped run keeps the last percent reached, yet still stores the printers found so
            // far and reports FinishedSuccess.
            if (!m_stopNetworkDiscovery)
            {
                m_networkDiscoveryPercent = 100;
            }
            m_discoveredDevices = found;
            m_isNetworkDeviceDiscoveryDone = true;
            return ReturnStatusType.FinishedSuccess;
        }

        private static bool IsMatch(Installer_NetworkPrinter printer, string searchString, string inputString, DeviceDiscoveryType discoveryType)
        {
            switch (discoveryType)
            {
                case DeviceDiscoveryType.DISCOVERYTYPE_IPADDRESS_IPV4:
                    // The address and name kinds ignore searchString and compare inputString with
                    // one field, ignoring case.
                    return string.Equals(printer.IPv4Address, inputString, StringComparison.OrdinalIgnoreCase);
                case DeviceDiscoveryType.DISCOVERYTYPE_IPADDRESS_IPV6:
                    return string.Equals(printer.IPv6Address, inputString, StringComparison.OrdinalIgnoreCase);
                case DeviceDiscoveryType.DISCOVERYTYPE_HOSTNAME:
                    return string.Equals(printer.HostName, inputString, StringComparison.OrdinalIgnoreCase);
                case DeviceDiscoveryType.DISCOVERYTYPE_HARDWAREADDRESS:
                    return string.Equals(printer.HardwareAddress, inputString, StringComparison.OrdinalIgnoreCase);
                default:
                    // DISCOVERYTYPE_ALL, like any kind without a case, keeps models containing
                    // searchString, case-sensitively; a null searchString keeps every model.
                    return printer.Model.Contains(searchString ?? "");
            }
        }

        //
        // Helpers
        //
        private ProductInfo Product
        {
            get { RequireInitialized(); return m_productInfo; }
        }

        private void RequireInitialized()
        {
            if (!m_isInitialized)
            {
                throw new InvalidOperationException("The install manager is not initialized: call Initialize first.");
            }
        }

        //
        // Steps: runAsync runs the step on a background thread and answers InProgress;
        // else it runs here and answers the final status. Every run ends in its completion event.
        //
        private ReturnStatusType RunStep(bool runAsync, StatusEventType eventType, Func<ReturnStatusType> step)
        {
            // Even uninitialized, the matching completion event fires with NotInitialized, so
            // handlers still see the step end.
            if (!m_isInitialized)
            {
                RaiseCompletion(eventType, ReturnStatusType.NotInitialized, "The install manager is not initialized.");
                return ReturnStatusType.NotInitialized;
            }
            if (!runAsync)
            {
                return RunToCompletion(eventType, step);
            }
            // A background thread does not keep the process alive once the window closes.
            new Thread(() => RunToCompletion(eventType, step)) { IsBackground = true }.Start();
            return ReturnStatusType.InProgress;
        }

        private ReturnStatusType RunToCompletion(StatusEventType eventType, Func<ReturnStatusType> step)
        {
            ReturnStatusType status;
            string message = "";
            try
            {
                // Exceptions from the step never reach the caller; they are logged, and
                // FinishedFailure with the exception's message goes to the completion event.
                status = step();
            }
            catch (Exception ex)
            {
                m_logger.LogVerbose(eventType + " failed: " + ex.Message, LogCat.LOGCAT_INSTALLMANAGER, LogVerb.LOGVERB_ERROR);
                status = ReturnStatusType.FinishedFailure;
                message = ex.Message;
            }
            // On success the message stays empty, which CompletionEventData.ToString trims away.
            RaiseCompletion(eventType, status, message);
            return status;
        }

        // Copies the features' staged files into the install folder, then records them and empties staging
        private ReturnStatusType InstallStaged(List<CustomerVisibleFeature> features, StatusEventType eventType, Action<int> setPercent)
        {
            // Reads from staging, so PrepareToInstall must have staged these features first;
            // Directory.GetFiles throws on a feature folder missing there, failing the step.
            CopyFeatures(RequireSelection(features), m_stagingFolder, m_installFolder, eventType, setPercent);
            ProductInfo previous = ReadInstallRecord();
            List<CustomerVisibleFeature> installed = previous != null ? previous.Features : new List<CustomerVisibleFeature>();
            // Merged by Name: a record of A and B plus an install of B and C gives A, B, C, and
            // features already listed keep their old entries.
            installed.AddRange(features.Where(f => !installed.Any(i => i.Name == f.Name)));
            // File.Create replaces any previous record.
            using (FileStream stream = File.Create(InstallRecordFile))
            {
                ProductInfo record = new ProductInfo { Title = m_productInfo.Title, Version = m_productInfo.Version, Features = installed };
                new XmlSerializer(typeof(ProductInfo)).Serialize(stream, record);
            }
            // With staging gone, the next Initialize sets IsReLaunch false, and staged files serve
            // one install only.
            Directory.Delete(m_stagingFolder, true);
            m_isRebootNeeded = m_isRebootNeeded || features.Any(f => f.IsRebootNeeded);
            return ReturnStatusType.FinishedSuccess;
        }

        // Copies the features' folders, a status event per file, DataTransfered and the percent by bytes
        private void CopyFeatures(List<CustomerVisibleFeature> features, string fromRoot, string toRoot, StatusEventType eventType, Action<int> setPercent)
        {
            // All files are listed and sized before any copy, so total covers every feature.
            List<string> files = features.SelectMany(f => Directory.GetFiles(Path.Combine(fromRoot, f.MediaFolder), "*", SearchOption.AllDirectories)).ToList();
            long total = files.Sum(file => new FileInfo(file).Length);
            long done = 0;
            // DataTransfered counts only the current copy, restarting at zero.
            Interlocked.Exchange(ref m_dataTransfered, 0);
            setPercent(0);
            foreach (string file in files)
            {
                // The relative path keeps the feature folder: fromRoot "Media" and file
                // "Media\Drv\a.inf" give "Drv\a.inf", copied to toRoot\Drv\a.inf.
                string relative = file.Substring(fromRoot.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string target = Path.Combine(toRoot, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
                done += new FileInfo(file).Length;
                Interlocked.Exchange(ref m_dataTransfered, done);
                // Files of 100, 300 and 600 bytes give 10, 40 and 100; when all files are empty
                // total is 0 and each step reports 100. The product is computed in long.
                setPercent(total == 0 ? 100 : (int)(done * 100 / total));
                RaiseStatus(eventType, "Copied " + relative);
            }
            // Sets 100 even when there are no files and the loop never runs.
            setPercent(100);
        }

        private static List<CustomerVisibleFeature> RequireSelection(List<CustomerVisibleFeature> features)
        {
            if (features.Count == 0)
            {
                throw new InvalidOperationException("No features are selected.");
            }
            return features;
        }

        // Events are raised holding no lock: the window's handlers marshal to its UI thread synchronously
        private void RaiseStatus(StatusEventType eventType, string message)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot leave a null.
            EventHandler handler = StatusEvent;
            if (handler != null)
            {
                handler(this, new StatusEventData(eventType, message));
            }
        }

        private void RaiseCompletion(StatusEventType eventType, ReturnStatusType status, string message)
        {
            EventHandler handler = null;
            // Every StatusEventType has a case; an event with no subscribers is skipped.
            switch (eventType)
            {
                case StatusEventType.PREPARE_TO_INSTALL: handler = PrepareToInstallComplete; break;
                case StatusEventType.INSTALL: handler = InstallComplete; break;
                case StatusEventType.UNINSTALL: handler = UninstallComplete; break;
                case StatusEventType.PNPCONNECTSTART: handler = PnPConnectStart; break;
                case StatusEventType.PNPCONNECTCOMPLETE: handler = PnPConnectComplete; break;
                case StatusEventType.PNPDISCONNECT: handler = PnPDisconnect; break;
                case StatusEventType.NETWORKDISCOVERYCOMPLETE: handler = NetworkDeviceDiscoveryComplete; break;
            }
            if (handler != null)
            {
                handler(this, new CompletionEventData(eventType, status, message));
            }
        }

        // The install record: a copy of the installed ProductInfo, listing the installed features
        private string InstallRecordFile
        {
            get { return Path.Combine(m_installFolder, c_installRecordFile); }
        }

        private ProductInfo ReadInstallRecord()
        {
            // Null when nothing is installed; an unreadable record throws to the caller.
            return File.Exists(InstallRecordFile) ? ReadProductInfo(InstallRecordFile) : null;
        }

        private static ProductInfo ReadProductInfo(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                return (ProductInfo)new XmlSerializer(typeof(ProductInfo)).Deserialize(stream);
            }
        }

        private static long FolderSize(string folder)
        {
            // A missing folder counts as zero bytes.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
        }
    }
}
