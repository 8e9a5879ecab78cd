/*
 * Reads an address, an output file path and an optional retry count from the command line. It then
 * connects to the first device the USB bulk backend lists and reads a fixed length of 921600 from
 * that device's FPGA subsystem at the address into the file. Errors are reported in message boxes
 * instead of being thrown.
 */
using System;
using System.Windows.Forms;
using USBBulk;

namespace GrabSingleFrame
{
    class Program
    {
        #region Static Methods
        static void Main(string[] args)
        {
            /** Main variables */
            uint address;
            string tmpRawFile;
            int retry_count;

            UInt32 deviceId;
            /** device id */
            BulkBackend sdkDisp;

            try {
                /** Read arguments */
                address = System.Convert.ToUInt32(args[0]);
                tmpRawFile = args[1];
            }
            catch (System.Exception e) {
                MessageBox.Show("Argument Error:\n" + e.Message);
                return;
            }

            try {
                /** Read more arguments */
                retry_count = System.Convert.ToInt32(args[2]);
            }
            catch {
                // Any failure here, including a missing third argument, falls back to 14.
                retry_count = 14;
            }

            sdkDisp = new BulkBackend();

            try {
                /* Connect */
                var list = sdkDisp.GetDevList();
                // The first listed id is parsed as hexadecimal, so "1A" gives 26. An empty list
                // throws and lands in the generic handler.
                deviceId = System.Convert.ToUInt32(list[0], 16);
                sdkDisp.ConnectToDev(deviceId);

                sdkDisp.ReadFromDevice(deviceId,
                    BulkBackend.subsystem_t.FPGA_SUB,
                    BulkBackend.extraConfig_t.NORMAL,
                    address,
                    921600,
                    tmpRawFile);

                sdkDisp.DisconnectFromDev(deviceId);
            }
            catch (System.UnauthorizedAccessException ex) {
                MessageBox.Show("File Access Error\nCheck tempFile.raw\n" + ex.Message);
            }
            catch (System.Exception ex) {
                MessageBox.Show("Other I/O Error:\n" + ex.Message);
            }
        }
        #endregion
    }
}
