// Stand-in for the WMI query that finds the camera unit's port (System.Management), which Mono does not serve.
// It answers "Select * from Win32_SerialPort" from this machine's serial ports, naming each USB CDC ACM port
// (/dev/ttyACM*) "USB CDC serial port (<port>)" as Windows names the unit's port.
using System.Collections.Generic;
using System.IO.Ports;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        readonly string query;

        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        public IEnumerable<ManagementObject> Get()
        {
            List<ManagementObject> found = new List<ManagementObject>();
            if (query.EndsWith("Win32_SerialPort", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string port in SerialPort.GetPortNames())
                {
                    string kind = port.StartsWith("/dev/ttyACM") ? "USB CDC serial port" : "Communications Port";
                    found.Add(new ManagementObject(kind + " (" + port + ")"));
                }
            }
            return found;
        }
    }

    public class ManagementObject
    {
        readonly string name;

        public ManagementObject(string name)
        {
            this.name = name;
        }

        public object this[string property]
        {
            get { return string.Equals(property, "name", StringComparison.OrdinalIgnoreCase) ? name : null; }
        }
    }
}
