using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IXVEVO.CommonTypes.CSI;
using IXVEVO.CommonTools.CSI;

namespace IXVEVO.InstallManager.CSI
{
    //
    // Reads the product's setup data, checks the system, stages and installs the
    // selected features, handles PnP printers and finds network printers.
    //
    public class InstallManager : IInstallManager
    {
        private const string c_productFile = "Product.xml";
        private const string c_installRecordFile = "InstallRecord.xml";

        private readonly ILogger m_logger;
        private readonly string m_mediaFolder;
        private readonly string m_stagingFolder;
        private readonly string m_installFolder;
        private readonly string m_standInFolder;

        private ProductInfo m_productInfo;
        private List<CustomerVisibleFeature> m_featuresSelected = new List<CustomerVisibleFeature>();
        private DeviceConnectionType m_connectionSelection;
        private bool m_isInitialized;
        private bool m_isRebootNeeded;
        private bool m_isReLaunch;
        private bool m_isUninstall;
        private bool m_isUpgrade;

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
        }

        //
        // Setup data and flags
        //
        public ReturnStatusType Initialize()
        {
            try
            {
                m_productInfo = ReadProductInfo(Path.Combine(m_mediaFolder, c_productFile));
                string recordFile = Path.Combine(m_installFolder, c_installRecordFile);
                ProductInfo installed = File.Exists(recordFile) ? ReadProductInfo(recordFile) : null;
                m_isUninstall = installed != null && installed.Version == m_productInfo.Version;
                m_isUpgrade = installed != null && installed.Version != m_productInfo.Version;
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
                    long needed = m_featuresSelected.Sum(f => FolderSize(Path.Combine(m_mediaFolder, f.MediaFolder)));
                    DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(m_installFolder)));
                    return drive.AvailableFreeSpace >= needed;
                case SystemCheckClassificationType.SYSTEMCHECK_MEDIA:
                    return m_productInfo.Features.All(f => Directory.Exists(Path.Combine(m_mediaFolder, f.MediaFolder)));
                default:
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

        public ReturnStatusType PrepareToInstall(bool runAsync) { throw new NotSupportedException(); }
        public ReturnStatusType Install(bool runAsync, List<CustomerVisibleFeature> features) { throw new NotSupportedException(); }
        public ReturnStatusType Uninstall(bool runAsync) { throw new NotSupportedException(); }
        public long DataTransfered { get { throw new NotSupportedException(); } }
        public int PrepareToInstallPercentComplete { get { throw new NotSupportedException(); } }
        public int InstallPercentComplete { get { throw new NotSupportedException(); } }
        public int UninstallPercentComplete { get { throw new NotSupportedException(); } }

        //
        // Plug and Play
        //
        public event EventHandler PnPConnectStart;
        public event EventHandler PnPConnectComplete;
        public event EventHandler PnPDisconnect;

        public ReturnStatusType SuppressPnPEvents() { throw new NotSupportedException(); }
        public ReturnStatusType UnSuppressPnPEvents() { throw new NotSupportedException(); }
        public ReturnStatusType ListenForPnPEvents() { throw new NotSupportedException(); }
        public ReturnStatusType StopListeningForPnPEvents() { throw new NotSupportedException(); }
        public int PnPPercentComplete { get { throw new NotSupportedException(); } }

        //
        // Network
        //
        public event EventHandler NetworkDeviceDiscoveryComplete;

        public bool IsFireWallEnabled { get { throw new NotSupportedException(); } }
        public bool IsIPv4Available { get { throw new NotSupportedException(); } }
        public bool IsIPv6Available { get { throw new NotSupportedException(); } }
        public bool IsNetworkDeviceDiscoveryDone { get { throw new NotSupportedException(); } }
        public ReturnStatusType StartNetworkDeviceDiscovery(string searchString, string inputString, DeviceDiscoveryType discoveryType) { throw new NotSupportedException(); }
        public ReturnStatusType StopNetworkDeviceDiscovery() { throw new NotSupportedException(); }
        public int NetworkDeviceDiscoveryPercentComplete { get { throw new NotSupportedException(); } }
        public List<Installer_NetworkPrinter> GetDiscoveredNetworkDevices() { throw new NotSupportedException(); }
        public ReturnStatusType BuildNetworkPrintPath(Installer_NetworkPrinter printer) { throw new NotSupportedException(); }
        public Installer_NetworkPrinterPort CurrentNetworkPrinterPort { get { throw new NotSupportedException(); } }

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

        private static ProductInfo ReadProductInfo(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                return (ProductInfo)new XmlSerializer(typeof(ProductInfo)).Deserialize(stream);
            }
        }

        private static long FolderSize(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
        }
    }
}
