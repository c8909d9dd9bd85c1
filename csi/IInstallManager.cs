/*
 * The install manager's contract, in four groups: setup data and flags, the prepare, install and
 * uninstall steps, Plug and Play printers, and network discovery. Initialize comes first; in
 * InstallManager the product-data and selection properties throw InvalidOperationException until
 * it succeeds. Steps and discovery can run on worker threads, so callers poll the percent
 * properties and DataTransfered or handle the events, whose data is StatusEventData for progress
 * and CompletionEventData at the end.
 */
using System;
using System.Collections.Generic;
using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.InstallManager.CSI
{
    //
    // The install manager as the test window drives it
    //
    public interface IInstallManager
    {
        // Setup data and flags
        ReturnStatusType Initialize();
        bool IsInitialized { get; }
        bool IsRebootNeeded { get; }
        bool IsReLaunch { get; }
        bool IsUninstall { get; }
        bool IsUpgrade { get; }
        ProductInfo ProductInfo { get; }
        List<NavigationPageItem> NavigationPages { get; }
        List<SystemCheckClassificationType> SystemChecks { get; }
        /// <summary>
        /// With stopOnFirstFailure the checks end at the first failing one; the answer is
        /// FinishedFailure if any check that ran failed.
        /// </summary>
        ReturnStatusType RunSystemChecks(bool stopOnFirstFailure);
        List<CustomerVisibleFeature> InstallFeaturesAvailable { get; }
        /// <summary>
        /// Install called with features null installs this selection.
        /// </summary>
        List<CustomerVisibleFeature> InstallFeaturesSelected { get; set; }
        List<DeviceConnectionType> ConnectionsSupported { get; }
        DeviceConnectionType ConnectionSelection { get; set; }

        // Prepare, install and uninstall
        ReturnStatusType PrepareToInstall(bool runAsync);
        /// <summary>
        /// With runAsync true the call answers InProgress at once and the result arrives through
        /// InstallComplete; with false it answers the final status.
        /// </summary>
        ReturnStatusType Install(bool runAsync, List<CustomerVisibleFeature> features);
        ReturnStatusType Uninstall(bool runAsync);
        long DataTransfered { get; }
        int PrepareToInstallPercentComplete { get; }
        int InstallPercentComplete { get; }
        int UninstallPercentComplete { get; }
        event EventHandler StatusEvent;
        event EventHandler PrepareToInstallComplete;
        event EventHandler InstallComplete;
        event EventHandler UninstallComplete;

        // Plug and Play
        ReturnStatusType SuppressPnPEvents();
        ReturnStatusType UnSuppressPnPEvents();
        ReturnStatusType ListenForPnPEvents();
        ReturnStatusType StopListeningForPnPEvents();
        int PnPPercentComplete { get; }
        event EventHandler PnPConnectStart;
        event EventHandler PnPConnectComplete;
        event EventHandler PnPDisconnect;

        // Network
        bool IsFireWallEnabled { get; }
        bool IsIPv4Available { get; }
        bool IsIPv6Available { get; }
        bool IsNetworkDeviceDiscoveryDone { get; }
        ReturnStatusType StartNetworkDeviceDiscovery(string searchString, string inputString, DeviceDiscoveryType discoveryType);
        ReturnStatusType StopNetworkDeviceDiscovery();
        int NetworkDeviceDiscoveryPercentComplete { get; }
        event EventHandler NetworkDeviceDiscoveryComplete;
        List<Installer_NetworkPrinter> GetDiscoveredNetworkDevices();
        ReturnStatusType BuildNetworkPrintPath(Installer_NetworkPrinter printer);
        Installer_NetworkPrinterPort CurrentNetworkPrinterPort { get; }
    }
}
