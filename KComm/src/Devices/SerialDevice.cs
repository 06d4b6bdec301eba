using System.Collections.Generic;
using System.IO;

namespace KComm.Devices
{
    /// <summary>
    /// The USB serial devices plugged in: the entries of /dev/serial/by-id, each named after its
    /// maker and model.
    /// </summary>
    public static class SerialDevice
    {
        private const string DEVICES_BY_ID = "/dev/serial/by-id";

        public static List<string> GetTelvilorSerialDevices()
        {
            return GetGeneralSerialDevices().FindAll(device => Path.GetFileName(device).Contains("Telvilor"));
        }

        public static List<string> GetGeneralSerialDevices()
        {
            List<string> devices = new List<string>();
            if (Directory.Exists(DEVICES_BY_ID))
                devices.AddRange(Directory.GetFileSystemEntries(DEVICES_BY_ID));
            devices.Sort();
            return devices;
        }
    }
}
