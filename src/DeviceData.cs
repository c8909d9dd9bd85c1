using IXVEVO.CommonTypes.CSI;

namespace UserInterface_Test_WPF
{
    //
    // One discovered network printer, as a line of the printer list box
    //
    public class DeviceData
    {
        public Installer_NetworkPrinter device;

        public DeviceData(Installer_NetworkPrinter printer)
        {
            device = printer;
        }

        public override string ToString()
        {
            return device.Model + "  " + (string.IsNullOrEmpty(device.IPv4Address) ? device.IPv6Address : device.IPv4Address);
        }
    }
}
