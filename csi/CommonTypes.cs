/*
 * Plain data shared by the install manager and its callers: enums for statuses, event kinds,
 * connections, discovery modes and system checks, and the classes XmlSerializer reads from
 * Product.xml and writes to the install record.
 */
using System.Collections.Generic;

namespace IXVEVO.CommonTypes.CSI
{
    //
    // Status of a call or of a step
    //
    public enum ReturnStatusType
    {
        FinishedSuccess,
        FinishedFailure,
        /// <summary>
        /// InProgress is the answer for a step started in the background and for a started network
        /// discovery, and PnPConnectStart carries it; NotInitialized is the answer for steps,
        /// checks and PnP listening before Initialize succeeds.
        /// </summary>
        InProgress,
        NotInitialized
    }

    //
    // Kind of a status or completion event
    //
    public enum StatusEventType
    {
        /// <summary>
        /// RaiseCompletion maps each kind to one event, and a step's per-file or per-printer status
        /// events reuse its kind.
        /// </summary>
        PREPARE_TO_INSTALL,
        INSTALL,
        UNINSTALL,
        PNPCONNECTSTART,
        PNPCONNECTCOMPLETE,
        PNPDISCONNECT,
        NETWORKDISCOVERYCOMPLETE
    }

    public enum DeviceConnectionType
    {
        USB,
        WIRED
    }

    public enum DeviceDiscoveryType
    {
        /// <summary>
        /// DISCOVERYTYPE_ALL matches by a substring of the model; the other kinds need an exact,
        /// case-insensitive match of one address or name field.
        /// </summary>
        DISCOVERYTYPE_ALL,
        DISCOVERYTYPE_IPADDRESS_IPV4,
        DISCOVERYTYPE_IPADDRESS_IPV6,
        DISCOVERYTYPE_HOSTNAME,
        DISCOVERYTYPE_HARDWAREADDRESS
    }

    //
    // The checks that RunSystemChecks performs
    //
    public enum SystemCheckClassificationType
    {
        SYSTEMCHECK_DISKSPACE,
        SYSTEMCHECK_MEDIA
    }

    //
    // The product's setup data, read from Product.xml
    //
    public class ProductInfo
    {
        public string Title;
        public string Version;
        /// <summary>
        /// The lists start empty, so an element missing from the XML leaves an empty list rather
        /// than null.
        /// </summary>
        public List<NavigationPageItem> NavigationPages = new List<NavigationPageItem>();
        public List<SystemCheckClassificationType> SystemChecks = new List<SystemCheckClassificationType>();
        public List<CustomerVisibleFeature> Features = new List<CustomerVisibleFeature>();
        public List<DeviceConnectionType> ConnectionsSupported = new List<DeviceConnectionType>();
    }

    public class NavigationPageItem
    {
        public string Name;
    }

    public class CustomerVisibleFeature
    {
        public string Name;
        public bool IsCritical;
        public bool IsRebootNeeded;
        // Folder of the feature's files, under the media, staging and install folders
        public string MediaFolder;
    }

    /// <summary>
    /// BuildNetworkPrintPath uses IPv4Address and falls back to HostName when it is empty.
    /// </summary>
    public class Installer_NetworkPrinter
    {
        public string Model;
        public string IPv4Address;
        public string IPv6Address;
        public string HostName;
        public string HardwareAddress;
    }

    public class Installer_NetworkPrinterPort
    {
        public string PortName;
    }
}
