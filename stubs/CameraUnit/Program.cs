// Stand-in for the camera unit, a device these machines lack: its command line on stdin and stdout, which
// stubs/camera-unit.sh puts on a pty linked as /dev/ttyACM0. Each command gets the echoed command line, the reply,
// then the prompt ">"; each command is written to stderr. The stored images lie in the memory file that
// CAMERA_UNIT_MEMORY names, each at its listed address: 48 header bytes, then its 640x480 RGB picture bytes.
// Usage: CameraUnit.exe <live picture.raw> [<stored picture.raw> ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CameraUnit
{
    class Program
    {
        const int HeaderSize = 48;
        const int PictureSize = 640 * 480 * 3;
        const uint SlotSize = HeaderSize + PictureSize;

        static string memoryFile;
        static byte[] live;
        static List<uint> addresses = new List<uint>();
        static int shown = -1;

        static void Main(string[] args)
        {
            memoryFile = Environment.GetEnvironmentVariable("CAMERA_UNIT_MEMORY");
            live = File.ReadAllBytes(args[0]);
            File.WriteAllBytes(memoryFile, new byte[0]);
            for (int i = 1; i < args.Length; i++)
            {
                Store(File.ReadAllBytes(args[i]));
            }

            Stream input = Console.OpenStandardInput();
            Stream output = Console.OpenStandardOutput();
            StringBuilder line = new StringBuilder();
            int c;
            while ((c = input.ReadByte()) >= 0)
            {
                if (c != '\r')
                {
                    if (c != '\n') line.Append((char)c);
                    continue;
                }
                string command = line.ToString();
                line.Clear();
                Console.Error.WriteLine(command);
                byte[] reply = Encoding.ASCII.GetBytes(command + "\r\n" + Answer(command.Trim()) + "\r\n>");
                output.Write(reply, 0, reply.Length);
                output.Flush();
            }
        }

        static string Answer(string command)
        {
            string[] words = command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0] == "password" && words[1] == "unlock")
            {
                return "Unlocked";
            }
            if (command == "video_usb auto_overlays")
            {
                return "Overlays auto";
            }
            if (command == "version info")
            {
                return "TX19Tec stability = 1";
            }
            if (words.Length < 2 || words[0] != "framecapture")
            {
                return "Error: unknown command";
            }
            int n;
            switch (words[1])
            {
                case "print":
                    StringBuilder list = new StringBuilder("Stored images:\r\n");
                    for (int i = 0; i < addresses.Count; i++)
                    {
                        list.Append("Image " + (i + 1) + ": at " + addresses[i].ToString("X8") + "\r\n");
                    }
                    return list + addresses.Count.ToString() + " images";
                case "capture":
                    Store(live);
                    return "Captured image " + addresses.Count;
                case "display":
                    if (words.Length != 3 || !int.TryParse(words[2], out n) || n < 1 || n > addresses.Count)
                    {
                        return "Error: no such image";
                    }
                    shown = n - 1;
                    return "Displaying image " + n;
                case "delete":
                    if (shown < 0)
                    {
                        return "Error: no image displayed";
                    }
                    addresses.RemoveAt(shown);
                    shown = -1;
                    return "Deleted";
                case "delall":
                    addresses.Clear();
                    shown = -1;
                    return "Deleted all images";
                case "live":
                    shown = -1;
                    return "Live video";
            }
            return "Error: unknown command";
        }

        static void Store(byte[] picture)
        {
            uint address = 0;
            while (addresses.Contains(address))
            {
                address += SlotSize;
            }
            using (FileStream memory = new FileStream(memoryFile, FileMode.Open, FileAccess.Write))
            {
                memory.Position = address;
                memory.Write(new byte[HeaderSize], 0, HeaderSize);
                memory.Write(picture, 0, picture.Length);
            }
            addresses.Add(address);
        }
    }
}
