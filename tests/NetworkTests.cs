/*
 * Checks network printer discovery and print-path building against a printers.txt written into the
 * StandIn folder, which NetworkStandIn parses. Each test builds a fresh manager, hooks an EventLog
 * before starting discovery, and waits on the log for the discovery completion event before
 * reading results.
 */
using System;
using System.IO;
using System.Linq;
using IXVEVO.CommonTools.CSI;
using IXVEVO.CommonTypes.CSI;
using Xunit;

namespace CSI.Tests
{
    public class NetworkTests : IDisposable
    {
        private readonly TestFolders m_folders = new TestFolders();

        public NetworkTests()
        {
            // xUnit builds a new instance per test, so each test gets its own file. The blank line
            // is skipped by the parser, which leaves three printers, and the port test relies on
            // Model B's empty IPv4 field.
            File.WriteAllLines(Path.Combine(m_folders.StandIn, "printers.txt"), new[]
            {
                "Model A,192.0.2.1,2001:db8::1,printer-a1,00-00-5E-00-53-01",
                "Model A,192.0.2.2,2001:db8::2,printer-a2,00-00-5E-00-53-02",
                "",
                "Model B,,2001:db8::3,printer-b1,00-00-5E-00-53-03",
            });
        }

        public void Dispose()
        {
            m_folders.Dispose();
        }

        /// <summary>
        /// The hardware-address case passes the address in lower case while printers.txt holds it
        /// in upper case. The last case matches nothing, so the joined host names form an empty
        /// string.
        /// </summary>
        [Theory]
        [InlineData(DeviceDiscoveryType.DISCOVERYTYPE_ALL, "A", "", "printer-a1,printer-a2")]
        [InlineData(DeviceDiscoveryType.DISCOVERYTYPE_IPADDRESS_IPV4, "", "192.0.2.2", "printer-a2")]
        [InlineData(DeviceDiscoveryType.DISCOVERYTYPE_IPADDRESS_IPV6, "", "2001:db8::3", "printer-b1")]
        [InlineData(DeviceDiscoveryType.DISCOVERYTYPE_HOSTNAME, "", "printer-a1", "printer-a1")]
        [InlineData(DeviceDiscoveryType.DISCOVERYTYPE_HARDWAREADDRESS, "", "00-00-5e-00-53-03", "printer-b1")]
        [InlineData(DeviceDiscoveryType.DISCOVERYTYPE_IPADDRESS_IPV4, "", "192.0.2.99", "")]
        public void Discovery_FindsExactlyTheMatchingPrinters(DeviceDiscoveryType discoveryType, string searchString, string inputString, string hostNames)
        {
            var manager = m_folders.NewManager();
            var log = new EventLog(manager);
            Assert.False(manager.IsNetworkDeviceDiscoveryDone);

            Assert.Equal(ReturnStatusType.InProgress, manager.StartNetworkDeviceDiscovery(searchString, inputString, discoveryType));

            var events = log.Until(StatusEventType.NETWORKDISCOVERYCOMPLETE);
            // Four events are expected in every case, including the one with no match, so the
            // count does not depend on how many printers are found.
            Assert.Equal(4, events.Count);
            Assert.Equal(ReturnStatusType.FinishedSuccess, ((CompletionEventData)events.Last()).ReturnStatus);
            Assert.Equal(100, manager.NetworkDeviceDiscoveryPercentComplete);
            Assert.True(manager.IsNetworkDeviceDiscoveryDone);
            Assert.Equal(hostNames, string.Join(",", manager.GetDiscoveredNetworkDevices().Select(p => p.HostName)));
        }

        [Fact]
        public void BuildNetworkPrintPath_NamesThePortFromTheIPv4AddressElseTheHostName()
        {
            var manager = m_folders.NewManager();
            var log = new EventLog(manager);
            manager.StartNetworkDeviceDiscovery("", "", DeviceDiscoveryType.DISCOVERYTYPE_ALL);
            log.Until(StatusEventType.NETWORKDISCOVERYCOMPLETE);
            var printers = manager.GetDiscoveredNetworkDevices();

            manager.BuildNetworkPrintPath(printers[0]);
            Assert.Equal("IP_192.0.2.1", manager.CurrentNetworkPrinterPort.PortName);

            // Index 2 is Model B, the third non-blank line; with its IPv4 field empty, the port
            // name is expected to fall back to the host name.
            Assert.Equal(ReturnStatusType.FinishedSuccess, manager.BuildNetworkPrintPath(printers[2]));
            Assert.Equal("IP_printer-b1", manager.CurrentNetworkPrinterPort.PortName);
        }
    }
}
