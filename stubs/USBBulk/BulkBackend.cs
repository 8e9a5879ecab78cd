// Stand-in for the SDK of the camera unit's USB bulk link (BulkBackend), a device these machines lack.
// The unit's memory is the file that the environment variable CAMERA_UNIT_MEMORY names: one unit is
// attached while that file exists, and a read copies bytes from it as the FPGA would send them.
using System;
using System.IO;

namespace USBBulk
{
    public class BulkBackend
    {
        public enum subsystem_t { FPGA_SUB }
        public enum extraConfig_t { NORMAL }

        const string unitId = "1";
        uint? connected;

        static string MemoryFile
        {
            get { return Environment.GetEnvironmentVariable("CAMERA_UNIT_MEMORY"); }
        }

        public string[] GetDevList()
        {
            return File.Exists(MemoryFile) ? new string[] { unitId } : new string[0];
        }

        public void ConnectToDev(uint id)
        {
            if (Array.IndexOf(GetDevList(), id.ToString("X")) < 0)
            {
                throw new IOException("No unit " + id.ToString("X") + " attached");
            }
            connected = id;
        }

        public void ReadFromDevice(uint id, subsystem_t subsystem, extraConfig_t config, uint address, int length, string file)
        {
            if (connected != id)
            {
                throw new IOException("Unit " + id.ToString("X") + " is not connected");
            }
            byte[] data = new byte[length];
            using (FileStream memory = File.OpenRead(MemoryFile))
            {
                if (address + (long)length > memory.Length)
                {
                    throw new IOException("Address " + address + " is past the end of the unit's memory");
                }
                memory.Position = address;
                int read = 0;
                while (read < length)
                {
                    read += memory.Read(data, read, length - read);
                }
            }
            File.WriteAllBytes(file, data);
        }

        public void DisconnectFromDev(uint id)
        {
            connected = null;
        }
    }
}
