/*
 * Checks that GrabSingleFrame.exe copies one frame from the unit's memory into a raw file. The
 * memory holds 48 header bytes, 921600 frame bytes and 16 more random bytes, and the file must
 * equal just the frame bytes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace CameraTests
{
    public class GrabSingleFrameTests
    {
        [Fact]
        public void ReadsTheFrameAtTheAddressIntoTheRawFile()
        {
            string memory = Path.GetTempFileName();
            string raw = Path.GetTempFileName();
            byte[] bytes = new byte[48 + 921600 + 16];
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(memory, bytes);

            ProcessStartInfo start = new ProcessStartInfo(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GrabSingleFrame.exe"), "48 \"" + raw + "\" 4");
            start.UseShellExecute = false;
            // The child sees this file as the unit's memory.
            start.EnvironmentVariables["CAMERA_UNIT_MEMORY"] = memory;
            using (Process grab = Process.Start(start))
            {
                grab.WaitForExit();
            }

            Assert.Equal(bytes.Skip(48).Take(921600).ToArray(), File.ReadAllBytes(raw));
        }
    }
}
