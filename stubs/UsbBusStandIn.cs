// Stand-in for the machine's USB bus, which this program does not rebuild: a file appearing in
// the usb/ folder of the stand-in folder is a USB printer plugged in (the file's name is the
// device), the file removed is that printer unplugged.
using System;
using System.IO;

namespace IXVEVO.Stubs.CSI
{
    public class UsbBusStandIn
    {
        private readonly FileSystemWatcher m_watcher;

        public event Action<string> PrinterPluggedIn;
        public event Action<string> PrinterUnplugged;

        public UsbBusStandIn(string standInFolder)
        {
            string usbFolder = Path.Combine(standInFolder, "usb");
            Directory.CreateDirectory(usbFolder);
            m_watcher = new FileSystemWatcher(usbFolder);
            m_watcher.Created += (sender, e) => PrinterPluggedIn?.Invoke(e.Name);
            m_watcher.Deleted += (sender, e) => PrinterUnplugged?.Invoke(e.Name);
        }

        public void Start()
        {
            m_watcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            m_watcher.EnableRaisingEvents = false;
        }
    }
}
