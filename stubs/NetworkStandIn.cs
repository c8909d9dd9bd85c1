// Stand-in for the machine's network printers and OS firewall, which this program does not
// rebuild: printers.txt in the stand-in folder lists the printers on the network, one a line,
// "model,IPv4,IPv6,host name,hardware address" (a field left empty where a printer has none);
// a file named firewall.on says the firewall is on. Nothing connects to the listed addresses.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.Stubs.CSI
{
    public class NetworkStandIn
    {
        private readonly string m_folder;

        public NetworkStandIn(string standInFolder)
        {
            m_folder = standInFolder;
        }

        public bool IsFireWallEnabled
        {
            get { return File.Exists(Path.Combine(m_folder, "firewall.on")); }
        }

        public List<Installer_NetworkPrinter> Printers()
        {
            string file = Path.Combine(m_folder, "printers.txt");
            if (!File.Exists(file))
            {
                return new List<Installer_NetworkPrinter>();
            }
            return File.ReadAllLines(file)
                       .Where(line => line.Trim().Length > 0)
                       .Select(line => line.Split(',').Select(field => field.Trim()).ToArray())
                       .Select(f => new Installer_NetworkPrinter { Model = f[0], IPv4Address = f[1], IPv6Address = f[2], HostName = f[3], HardwareAddress = f[4] })
                       .ToList();
        }
    }
}
