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
            uint packetNum;
            string tmpRawFile;
            byte[] mDwPacket = new byte[230400 * 4];
            byte[] mPktData = new byte[690560];
            uint fpga2PC_info = 26560;
            uint UL_img_type, UL_mode;
            int retry_count;

            UInt32 bwdonNum;
            /** device id */
            BulkBackend sdkDisp;

            try {
                /** Read arguments */
                packetNum = System.Convert.ToUInt32(args[0]);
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
                retry_count = 14;
            }

            sdkDisp = new BulkBackend();

            try {
                /* Connect */
                var list = sdkDisp.GetDevList();
                bwdonNum = System.Convert.ToUInt32(list[0], 16);
                sdkDisp.ConnectToDev(bwdonNum);

                sdkDisp.ReadFromDevice(bwdonNum,
                    BulkBackend.subsystem_t.FPGA_SUB,
                    BulkBackend.extraConfig_t.NORMAL,
                    packetNum,
                    921600,
                    tmpRawFile);

                sdkDisp.DisconnectFromDev(bwdonNum);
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
